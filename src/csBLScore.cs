/*
 * Scores driving along the currently required lane and applies crash damage to the vehicle state
 * in csBLGlobal. After InitStart sets Inited, Update waits one second before counting. From then
 * on it accumulates elapsed time, runs a collision cooldown and calls RoadRunningScore every
 * frame. RoadRunningScore periodically picks a random lane and adds distance only while all four
 * wheels are grounded on it, then recomputes average speed and score. OnCollisionEnter lowers
 * health by an amount scaled from speed.
 */
using UnityEngine;

public class csBLScore : MonoBehaviour {

	float curScoreTime;
	float MaxScoreTime = 10;

	public float UnGroundW = 1000;
	public csBLGlobal gValue;
	public csBloodController gBlood;
	public float curSpeed_s;
	public bool Inited = false;

	Transform myTransform;

	public int CollisionCount;
	float startingtime;
	bool LevelStarted;
	/// <summary>
	/// Collision cooldown in seconds. It only counts down once the level has started.
	/// </summary>
	float collingtime;

	string lastCollName = string.Empty;
	float constMaxCollingTime = 1;

	void Start () {
	}

	public void InitStart(){
		myTransform = transform;
		gValue = GetComponent<csBLGlobal>();
		gBlood = GetComponent<csBloodController>();

		collingtime = 0f;
		lastCollName = string.Empty;
		
		Inited = true;
	}


	public void InitRecordStart(){
	}

	void Update () {
		if ( !Inited ) return;
		if ( gValue.fBonousLevelDone ) return;
		startingtime += Time.deltaTime;
		// Once past one second the level stays started. The timer keeps cycling afterwards but no
		// longer affects anything.
		if ( startingtime > 1 ){
			startingtime = 0;
			LevelStarted = true;
		}
		if ( !LevelStarted ) return;
		gValue.AllTime += Time.deltaTime;
		collingtime -= Time.deltaTime;
		// When the cooldown runs out, the last collision tag is forgotten, so the same kind of
		// obstacle can cause damage again.
		if ( collingtime < 0 ){
			lastCollName = string.Empty;
			collingtime = 0;
		}
		curSpeed_s = gValue.curSpeed_s;
		RoadRunningScore( Time.deltaTime );
	}

	public void RoadRunningScore( float movedtime ){
		curScoreTime -= Time.deltaTime;
		if ( curScoreTime < 0 ){
			curScoreTime = Global.GetRandomMaxScoreTime();
			// Range(0, 2) yields 0 or 1, so each side is equally likely, and 0 selects the right
			// lane.
			int side = UnityEngine.Random.Range( 0, 2 );
			if ( side <= 0 ){
				Global.fRightScore = true;
			}else{
				Global.fRightScore = false;
			}
		}
		// A wheel that is off the ground, or on any surface other than the required lane, stops
		// distance from counting this frame.
		bool fSafe = true;
		if ( gValue.groundedFL ){
			if ( Global.fRightScore ){
				if ( gValue.groundtypeFL != "ROADR" ) fSafe = false;
			}else{
				if ( gValue.groundtypeFL != "ROADL" ) fSafe = false;
			}
		}else{
			fSafe = false;
		}
		if ( gValue.groundedFR ){
			if ( Global.fRightScore ){
				if ( gValue.groundtypeFR != "ROADR" ) fSafe = false;
			}else{
				if ( gValue.groundtypeFR != "ROADL" ) fSafe = false;
			}
		}else{
			fSafe = false;
		}
		if ( gValue.groundedBL ){
			if ( Global.fRightScore ){
				if ( gValue.groundtypeBL != "ROADR" ) fSafe = false;
			}else{
				if ( gValue.groundtypeBL != "ROADL" ) fSafe = false;
			}
		}else{
			fSafe = false;
		}

		if ( gValue.groundedBR ){
			if ( Global.fRightScore ){
				if ( gValue.groundtypeBR != "ROADR" ) fSafe = false;
			}else{
				if ( gValue.groundtypeBR != "ROADL" ) fSafe = false;
			}
		}else{
			fSafe = false;
		}
		if ( fSafe ){
			gValue.fScoreUp = true;
			gValue.AllDist += curSpeed_s * Time.deltaTime;
		}else{
			gValue.fScoreUp = false;
		}
		// The factor 3.6 turns per-second distance into km/h when distance is in metres. Update
		// adds to AllTime before calling this.
		gValue.ScoreSpeed = ( gValue.AllDist / gValue.AllTime * 3.6f );
		// Example: AllDist 1000, ScoreSpeed 90 and Licence 1 give 1000 * 0.1 * 0.5 * 2 = 100. An
		// odd BusType with constBusWeight 0.2 raises that to 120.
		gValue.ResultScore = gValue.AllDist * 0.1f * ( gValue.ScoreSpeed / 180f) * (gValue.UserData.Licence + 1);
		gValue.ResultScore += gValue.ResultScore * (gValue.UserData.BusType % 2)*gValue.constBusWeight;
	}

	void OnCollisionEnter(Collision collision){
		if ( !Inited ) return;
		// Each handled tag costs curSpeed_s * constCollW, or four times that for ParkBus and
		// SIDEBAR. A hit is ignored while the cooldown runs or when it repeats the last tag.
		// SIDEBAR plays no crash sound, and other tags do nothing.
		if ( collision.gameObject.tag == "SIDEWALL" ){
			if ( lastCollName == "SIDEWALL" ) return;
			if ( collingtime > 0 ) return;
			lastCollName = "SIDEWALL";
			collingtime = constMaxCollingTime;
			gBlood.HealthDown();
			gValue.SndCrashGO.audio.Play();
			gValue.DownHealth( curSpeed_s*gValue.constCollW );
			gValue.ResetUserData();
			return;
		}else if ( collision.gameObject.tag == "BackCar" ){
			if ( lastCollName == "BackCar" ) return;
			if ( collingtime > 0 ) return;
			collingtime = constMaxCollingTime;
			lastCollName = "BackCar";
			gValue.SndCrashGO.audio.Play();
			float HealthPower = curSpeed_s*gValue.constCollW;
			gValue.DownHealth( HealthPower );
			gBlood.HealthDown();
			gValue.ResetUserData();
		}else if ( collision.gameObject.tag == "BackBus" ){
			if ( lastCollName == "BackBus" ) return;
			if ( collingtime > 0 ) return;
			collingtime = constMaxCollingTime;
			lastCollName = "BackBus";
			gValue.SndCrashGO.audio.Play();
			float HealthPower = curSpeed_s*gValue.constCollW;
			gValue.DownHealth( HealthPower );
			gBlood.HealthDown();
			gValue.ResetUserData();
		}else if ( collision.gameObject.tag == "ParkBus" ){
			if ( lastCollName == "ParkBus" ) return;
			if ( collingtime > 0 ) return;
			collingtime = constMaxCollingTime;
			lastCollName = "ParkBus";
			gBlood.HealthDown();
			gValue.SndCrashGO.audio.Play();
			gValue.DownHealth( curSpeed_s*gValue.constCollW*4);
			gValue.ResetUserData();
			return;
		}else if ( collision.gameObject.tag == "SIDEBAR" ){
			if ( lastCollName == "SIDEBAR" ) return;
			if ( collingtime > 0 ) return;
			collingtime = constMaxCollingTime;
			lastCollName = "SIDEBAR";
			gBlood.HealthDown();
			gValue.DownHealth( curSpeed_s*gValue.constCollW*4);
			gValue.ResetUserData();
			return;
		}
	}
}
