/*
 * Registers one builder per scene name with Host. Each builder makes the smallest object tree its
 * scene's scripts find by name, tag or Inspector field. Setup first builds the shared prefabs
 * through Assets.Setup, and its body runs only once. Builders name the children the scripts look
 * up, then set the scripts' public fields by hand or by reflection. MainGame and BonousLevel share
 * Road and Bars, and MainGame defers one link through Host.Later.
 */
using UnityEngine;
using static Build;

/// <summary>
/// A builder for each scene: the objects, children, components, tags and Inspector references
/// that the scripts of that scene look up, and nothing more.
/// </summary>
public static class Scenes
{
	static bool registered;

	public static void Setup()
	{
		// Without this guard, a second call would build the assets again and register every scene
		// a second time.
		if (registered)
		{
			return;
		}
		registered = true;
		// Assets come first, so that SelectLevel's Resources.Load of the bus skins finds them.
		Assets.Setup();
		Host.Register("Splash", Splash);
		Host.Register("SelectLevel", SelectLevel);
		Host.Register("MainGame", MainGame);
		Host.Register("BonousLevel", BonousLevel);
		Host.Register("Warning", delegate { Make("Warning", null).AddComponent<csWarning>(); });
		Host.Register("Transaction", Transaction);
		Host.Register("BTransaction", BTransaction);
		Host.Register("Tutorial", Tutorial);
		Host.Register("FBLeaderBoard", FBLeaderBoard);
		Host.Register("Equipment", Equipment);
	}

	static void Splash()
	{
		GameObject root = Make("FirstLoading", null);
		Make("spriteBackLight", root.transform);
		GameObject main = Make("spriteMain", root.transform);
		main.AddComponent<UISprite>();
		main.AddComponent<TweenPosition>();
		Make("Particle", root.transform).AddComponent<ParticleSystem>();
		root.AddComponent<csFirstLoading>();
	}

	static void SelectLevel()
	{
		Cam("Main Camera", "MainCamera", null).transform.position = new Vector3(0f, 3f, -12f);
		for (int i = 0; i < 3; i++)
		{
			// The three show buses stand 100 apart on x, at 0, 100 and 200.
			Make("ShowBus" + (i + 1), null, i * 100f, 0f, 0f).AddComponent<csRotateBus>();
		}
		GameObject root = Make("SelectPanel", null);
		Transform t = root.transform;
		Children<UILabel>(t, "lblBusProperty", "lblLevel", "lblLicence", "lblScore", "lblMessage");
		Children<UIButton>(t, "btnPlay", "btnPrev", "btnNext", "btnGLeaderBoard", "btnFBLeaderboard");
		Children<UISprite>(t, "spriteLicence", "SpriteProgress");
		// The panel's fields are set straight after it is added. The labels, buttons and sprites
		// made above are only present by name.
		csSelectPanel panel = root.AddComponent<csSelectPanel>();
		panel.LoadingGO = Make("Loading", t);
		panel.lblLocked = Child<UILabel>(t, "lblLocked");
		panel.btnBonusPlay = Child<UIButton>(t, "btnBonusPlay");
		panel.btnBonusPlayOn = Make("btnBonusPlayOn", t);
		panel.lblbtnBonusReady = Make("lblbtnBonusReady", t);
		panel.spriteTargetLicence = Child<UISprite>(t, "spriteTargetLicence");
		panel.spriteLockedMark = Child<UISprite>(t, "spriteLockedMark");
		panel.spriteColor = Child<UISprite>(t, "spriteColor");
		panel.RateUIGo = Make("RateUI", t);
		// Loads the three materials Assets registered as BusSkin0 to BusSkin2.
		panel.matBus = new Material[3];
		for (int i = 0; i < 3; i++)
		{
			panel.matBus[i] = (Material)Resources.Load("SharedMaterial/BusSkin" + i);
		}
	}

	/// <summary>
	/// The road's markers: templePos carries the step markers, tBuildStartPos the building ones,
	/// and curPos stands alone.
	/// </summary>
	static void Road()
	{
		csPieceRoad road = Make("Road", null).AddComponent<csPieceRoad>();
		road.templePos = Make("templePos", null).transform;
		foreach (string marker in new string[] { "targetPos", "tSlope", "LPos", "RPos", "LMPos", "RMPos", "LCPos", "RCPos", "LTPos", "RTPos", "LWPos", "RWPos", "LFPos", "RFPos", "LB1Pos", "LB2Pos", "LB3Pos", "RB1Pos", "RB2Pos", "RB3Pos", "CarPos", "BusPos" })
		{
			// Each marker name must be a public field of csPieceRoad. GetField gives null for any
			// other name, and the SetValue call then fails.
			typeof(csPieceRoad).GetField(marker).SetValue(road, Make(marker, road.templePos).transform);
		}
		road.curPos = Make("curPos", null).transform;
		road.tBuildStartPos = Make("tBuildStartPos", null).transform;
		// Both building markers hang under tBuildStartPos, so they move with it.
		road.tLBuildPos = Make("tLBuildPos", road.tBuildStartPos).transform;
		road.tRBuildPos = Make("tRBuildPos", road.tBuildStartPos).transform;
		road.cutBackGo = Make("cutBack", null);
		road.middleGo = Make("middle", null);

		// NearGround sits at y -0.8, 0.1 above Ground at -0.9.
		csGround ground = Make("Ground", null, 0f, -0.9f, 0f).AddComponent<csGround>();
		ground.tNearGround = Make("NearGround", null, 0f, -0.8f, 0f).transform;
		Tagged("BloodView", "BloodView", null).AddComponent<Renderer>().material = Skin("Unlit/Transparent");
	}

	static void MainGame()
	{
		GameObject board = Make("Board", null);
		Transform t = board.transform;
		// These children carry no components; the scripts need only find them by name.
		Children(t, "spriteDirectionBarF", "spriteForward", "spriteDirectionBarB", "spriteBack", "spriteBLMT", "spriteBRMT", "spriteRTMT", "spriteLTMT", "btnKey", "btnLevelExit", "btnRecordView", "spriteWLFL", "spriteWLFR", "spriteWLBL", "spriteWLBR");
		Children(t, "spriteHandler", "spriteVNiddle", "spriteVBoard", "spriteRoadMark", "spriteLeftRoadMark", "spriteRightRoadMark");
		Bars(t);
		Children<UISprite>(t, "spriteBlackMark", "spriteLicence");
		Children<UILabel>(t, "lblLevel", "lblExpLevel");
		csBoardNGI dash = board.AddComponent<csBoardNGI>();
		dash.goTopIndicator = Make("TopIndicator", t);
		dash.goBackIndicator = Make("BackIndicator", t);

		GameObject result = Make("ResultPanel", null);
		Children<UILabel>(result.transform, "lblRoadingScore", "lblParkingScore", "lblRoadingBonousScore", "lblParkingBonousScore", "lblScore", "lblAllScore", "lblResult");
		Make("spriteBonousOn", result.transform);
		result.AddComponent<csNGUI>();

		GameObject social = Make("SocialPanel", null);
		Children<UIButton>(social.transform, "btnInvite", "btnSubmitGoogle", "btnFBLogin", "btnFBShare", "btnTwitterShare", "btnTwitterLogin");
		Child<UILabel>(social.transform, "lblSocialResult");
		Make("SpriteProgress", social.transform);
		social.AddComponent<csSocialManager>();

		Road();
		// RecordCam starts 10 below the origin.
		Cam("RecordCam", "tagRecCam", null).transform.position = new Vector3(0f, -10f, 0f);
		Cam("TopViewCam", "tagTopViewCam", null);
		Cam("BoardNGUICam", "tagBoardNGUICam", null);
		Cam("NGUICam", "tagNGUICam", null);
		// The four wheel particle systems are grouped under one object tagged WLPART.
		GameObject wheels = Tagged("WheelParticles", "WLPART", null);
		Children<ParticleSystem>(wheels.transform, "FLParticle", "FRParticle", "BLParticle", "BRParticle");

		// The car waits beside the road for the bus, which the scene gets only once it runs, so
		// the link to it is made after the first frame.
		GameObject car = Hidden("AutoCar", null);
		car.transform.position = new Vector3(12f, 0f, 60f);
		csAutoCarMove auto = car.AddComponent<csAutoCarMove>();
		// The car's speed starts at 10.
		auto.CurVelocity_s = 10f;
		// If no MainBus is found on that frame, the car stays hidden and has no target.
		Host.Later(delegate
		{
			GameObject[] buses = GameObject.FindGameObjectsWithTag("MainBus");
			if (buses.Length > 0)
			{
				auto.target = buses[0].transform;
				car.SetActive(true);
			}
		});
		// CarCam has no tag and keeps looking at the AutoCar through csLookTarget.
		Cam("CarCam", null, null).gameObject.AddComponent<csLookTarget>().target = car.transform;
	}

	/// <summary>
	/// Each bar's backing (Te) and fill.
	/// </summary>
	static void Bars(Transform t)
	{
		foreach (string bar in new string[] { "spriteHealthBar", "spriteAccel", "spriteBrake" })
		{
			// The backing and the fill start at the same 200 by 40 scale.
			Make(bar + "Te", t).transform.localScale = new Vector3(200f, 40f, 1f);
			Make(bar, t).transform.localScale = new Vector3(200f, 40f, 1f);
		}
	}

	static void BonousLevel()
	{
		GameObject board = Make("Board", null);
		Transform t = board.transform;
		Children(t, "spriteDirectionBarF", "spriteForward", "spriteDirectionBarB", "spriteBack", "spriteHandler", "spriteVNiddle", "spriteBLMT", "spriteBRMT", "spriteRoadMark", "spriteLeftRoadMark", "spriteRightRoadMark");
		Bars(t);
		Children<UILabel>(t, "lblResultScore", "lblRemainScore", "lblScoreSpeed", "lblLicence", "lblGearLevel");
		Child<ParticleSystem>(t, "ScoreUpFlash");
		Child<UISprite>(t, "spriteLicence");
		csBLBoardNGUI dash = board.AddComponent<csBLBoardNGUI>();
		// BoardGO points back at the object that holds the dashboard script.
		dash.BoardGO = board;

		// The result panels wake only when the level is done.
		GameObject result = Hidden("Result", null);
		dash.ResultGO = result;
		// ResultPanel, DonePanel and SocialPanel are all made under Result, so they share its
		// active state.
		GameObject skill = Make("ResultPanel", result.transform);
		Children<UILabel>(skill.transform, "lblSkillScore", "lblSkillSpeed", "lblLicence", "lblResult");
		Child<UISprite>(skill.transform, "spriteLicence");
		skill.AddComponent<csBLNGUI>();
		GameObject done = Make("DonePanel", result.transform);
		Children<UISprite>(done.transform, "spriteCurLicence", "spriteLastLicence", "spriteReceiveLicence");
		Children<UILabel>(done.transform, "lblCurLicence", "lblLastLicence", "lblReceiveLicence", "lblLastScore", "lblScore", "lblSocialResult");
		Children(done.transform, "lblstrLastScore", "lblNewRecord", "lblNotUpdate", "SpriteProgress");
		Children<UIButton>(done.transform, "btnFBPostScreen", "btnFBInvite", "btnFBSubmitScore", "btnGSubmitScore");
		done.AddComponent<csBLDoneLevel>();
		GameObject social = Make("SocialPanel", result.transform);
		Children<UIButton>(social.transform, "btnBLInvite", "btnSubmitGoogle", "btnFBLogin", "btnFBShare", "btnTwitterShare", "btnTwitterLogin");
		Child<UILabel>(social.transform, "lblSocialResult");
		Make("SpriteProgress", social.transform);
		social.AddComponent<csBLSocialManager>();

		Road();
		Cam("NGUICam", "tagNGUICam", null);
		GameObject flash = Make("BonousFlash", null);
		flash.AddComponent<UISprite>();
		flash.AddComponent<ParticleSystem>();
		flash.AddComponent<csBonousFlash>();
	}

	static void Transaction()
	{
		GameObject root = Make("Transaction", null);
		Child<UISprite>(root.transform, "spriteLicence");
		root.AddComponent<csTransaction>();
		// Only this scene gives btnPlay a csPlayClick; BTransaction has no play button.
		Make("btnPlay", root.transform).AddComponent<csPlayClick>();
	}

	static void BTransaction()
	{
		GameObject root = Make("BTransaction", null);
		Child<UISprite>(root.transform, "spriteLicence");
		root.AddComponent<csBTransaction>();
	}

	static void Tutorial()
	{
		GameObject root = Make("Tutorial", null);
		csTutMainMenu menu = root.AddComponent<csTutMainMenu>();
		// Every public field of csTutMainMenu gets a child of the same name. SetValue throws for a
		// field that cannot take a GameObject.
		foreach (System.Reflection.FieldInfo page in typeof(csTutMainMenu).GetFields())
		{
			page.SetValue(menu, Make(page.Name, root.transform));
		}
	}

	/// <summary>
	/// The markers stand outside the board, which scrolls between them.
	/// </summary>
	static void FBLeaderBoard()
	{
		GameObject root = Make("LeaderBoard", null);
		GameObject grid = Make("Grid", root.transform);
		grid.AddComponent<UIGrid>();
		grid.AddComponent<csFixBoard>();
		csFBLeaderBoard board = root.AddComponent<csFBLeaderBoard>();
		// top at y 300 and bottom at y -300 are made with no parent, 600 apart and outside
		// LeaderBoard.
		board.top = Make("top", null, 0f, 300f, 0f).transform;
		board.top.gameObject.AddComponent<UISprite>();
		board.bottom = Make("bottom", null, 0f, -300f, 0f).transform;
		board.bottom.gameObject.AddComponent<UISprite>();
	}

	/// <summary>
	/// NGUI's inventory examples: a small item database, a character that starts equipped, a
	/// button that equips a random item and a slot for each kind of item.
	/// </summary>
	static void Equipment()
	{
		InvDatabase db = Make("ItemDatabase", null).AddComponent<InvDatabase>();
		string[] names = { "Sword", "Shield", "Armour", "Axe" };
		InvBaseItem.Slot[] slots = { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield, InvBaseItem.Slot.Body, InvBaseItem.Slot.Weapon };
		for (int i = 0; i < names.Length; i++)
		{
			InvBaseItem item = new InvBaseItem();
			item.id16 = i;
			item.name = names[i];
			item.slot = slots[i];
			// Ids run 0 to 3 with item levels Sword 1–10, Shield 2–11, Armour 3–12 and Axe 4–13.
			item.minItemLevel = 1 + i;
			item.maxItemLevel = 10 + i;
			db.items.Add(item);
		}
		GameObject character = Make("Character", null);
		InvEquipment equipment = character.AddComponent<InvEquipment>();
		// The character starts with ids 0 and 2, the Sword and the Armour.
		character.AddComponent<EquipItems>().itemIDs = new int[] { 0, 2 };
		GameObject random = Make("RandomItem", null);
		random.AddComponent<Collider>();
		random.AddComponent<EquipRandomItem>().equipment = equipment;
		foreach (InvBaseItem.Slot slot in new InvBaseItem.Slot[] { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield, InvBaseItem.Slot.Body })
		{
			// The names come from the enum, giving WeaponSlot, ShieldSlot and BodySlot, each with
			// a label named WeaponLabel and so on.
			GameObject go = Make(slot + "Slot", null);
			go.AddComponent<Collider>();
			UIEquipmentSlot ui = go.AddComponent<UIEquipmentSlot>();
			ui.equipment = equipment;
			ui.slot = slot;
			ui.label = Child<UILabel>(go.transform, slot + "Label");
		}
		Make("Test", null).AddComponent<test>();
	}
}
