/*
 * Builds a scrollable leaderboard from the friend names, packed scores and avatar URLs held in
 * GameFacebook's static lists, one row per name in list order. Each packed score is split into a
 * skill score, a base score and a licence level for display. The player's row, matched by
 * GameFacebook.currentName, is tinted blue. Every frame the board is shifted in whole units so its
 * rows stay between the top and bottom markers. Avatars arrive later through one download
 * coroutine per row, and leaving clears the shared lists.
 */
using UnityEngine;
using System.Collections;

public class csFBLeaderBoard : MonoBehaviour {

	public Transform top;
	public Transform bottom;
	
	/// <summary>
	/// Rows are kept in the same order as GameFacebook.userListNames, so the same index names the
	/// same player in both; LoadAvatar relies on that.
	/// </summary>
	System.Collections.ArrayList itemList = new System.Collections.ArrayList();
	
	GameObject mine;
	
	bool fMineSet;
	// Use this for initialization
	void Start () {
	
		fMineSet = false;
	
		// The markers are hidden; only their positions are used as scroll limits.
		top.GetComponent<UISprite>().alpha = 0.0f;
		bottom.GetComponent<UISprite>().alpha = 0.0f;
		InitItems();
		
		if ( mine != null )
		{
			mine.transform.FindChild("spritCellBack").GetComponent<UISprite>().color = new Color(0.0f, 0.0f, 1.0f, 1.0f);
		}
		
		
		for ( int i = 0 ; i < GameFacebook.userListNames.Count ; i ++ )
		{
			StartCoroutine( LoadAvatar(i, GameFacebook.userAvatarStrs[i] ) );
		}
		
		MyAdMobManager.HideBanner();
	}
	
	// Update is called once per frame
	void Update () {
	
		if ( itemList.Count <= 0 )
			return;
			
		// If the player's name was not known when the rows were built, the row is looked up here
		// once currentName is set.
		if ( mine == null )
		{
			if ( GameFacebook.currentName != string.Empty )
			{
				for ( int i = 0 ; i < GameFacebook.userListNames.Count ; i ++ )
				{
					if ( GameFacebook.currentName == GameFacebook.userListNames[i] )
					{
						mine = (GameObject)itemList[i];
						mine.transform.FindChild("spritCellBack").GetComponent<UISprite>().color = new Color(0.0f, 0.0f, 1.0f, 1.0f);
						fMineSet = true;
						break;
					}
				}
			}
		}
		
		
		GameObject up = (GameObject)itemList[0];
		GameObject down = (GameObject)itemList[itemList.Count-1];
		
		// Moves the whole board one unit at a time until the last row is no higher than the bottom
		// marker, then until the first row is no lower than the top marker.
		if ( down.transform.position.y > bottom.position.y )
		{
			while ( down.transform.position.y > bottom.position.y )
			{
				Vector3 temppos = transform.localPosition;
				temppos.y -= 1.0f;
				transform.localPosition = temppos;
			}
		}
		
		if ( up.transform.position.y < top.position.y )
		{
			while ( up.transform.position.y < top.position.y )
			{
				Vector3 temppos = transform.localPosition;
				temppos.y += 1.0f;
				transform.localPosition = temppos;
			}
		}
	}
	/// <summary>
	/// Builds ten sample rows using the logo image and marks the ninth row as the player's.
	/// </summary>
	void InitItems1()
	{
		for ( int i = 0 ; i < 10 ; i ++ )
		{
			GameObject item = Instantiate(Resources.Load("Prefabs/Item"), 
				new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			item.transform.parent = transform.FindChild("Grid");
			item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			item.transform.FindChild("lblRank").GetComponent<UILabel>().text = (i+1).ToString();
			
			Material mat = new Material(Shader.Find("Unlit/Transparent Colored"));
			mat.mainTexture = Resources.Load("img/Logo") as Texture;
			item.transform.FindChild("spriteAvatar").GetComponent<UISprite>().material = mat;
			itemList.Add(item);
		}
		mine = (GameObject)itemList[8];
		transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
		transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
	}
	
	void InitItems()
	{
		for ( int i = 0 ; i < GameFacebook.userListNames.Count; i ++ )
		{
			GameObject item = Instantiate(Resources.Load("Prefabs/Item"), 
				new Vector3(0.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
			item.transform.parent = transform.FindChild("Grid");
			item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			item.transform.FindChild("lblRank").GetComponent<UILabel>().text = (i+1).ToString();
			
			item.transform.FindChild("lblName").GetComponent<UILabel>().text = GameFacebook.userListNames[i];
			uint totalscore = GameFacebook.userListScores[i];
			
			// A packed score holds the base score in its last four digits, where 5000 or more adds
			// 10 to the licence level. The next digit holds the rest of the licence level and the
			// remaining digits the skill score. For 1237250: 7250 gives licence 10 and base 2250;
			// (1237250 − 2250) / 10000 = 123 in integer division; 123 % 10 = 3 makes the licence
			// 13; (123 − 3) / 10 = 12 is the skill score.
			uint tempscore = totalscore % 10000;
			uint licencelevel = 0;
			
			if ( tempscore >= 5000 )
			{
				licencelevel+=10;
				tempscore -= 5000;
			}
			
			uint basiscore = tempscore;
			totalscore = (totalscore - basiscore) / 10000;
			
			licencelevel += (totalscore % 10);
			totalscore = (totalscore - (totalscore %10))/10;
			
			uint skillsocre = totalscore;
			
			item.transform.FindChild("lblSkillScore").GetComponent<UILabel>().text = skillsocre.ToString();
			item.transform.FindChild("lblScore").GetComponent<UILabel>().text = basiscore.ToString();
			item.transform.FindChild("lblLicence").GetComponent<UILabel>().text = licencelevel.ToString();
			item.transform.FindChild("spriteLicence").GetComponent<UISprite>().spriteName = ConstValue.GetLicenceSpriteName((int)licencelevel);
			
			if ( GameFacebook.currentName == GameFacebook.userListNames[i] )
			{
				fMineSet = true;
				mine = item;
			}
			
			itemList.Add(item);
		}
		transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
		transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
	}
	
	/// <summary>
	/// Acts only when the player's row lies outside the markers; it then scrolls until that row
	/// crosses the midpoint between them.
	/// </summary>
	void SetMineTop()
	{
		if ( !fMineSet )
			return;
		float topline = top.position.y;
		float bottomline = bottom.position.y;
		
		float twocenterline = (topline + bottomline) / 2.0f;
		
		Transform target = mine.transform;
		
		
		if ( target.position.y > topline)
		{
			
		}
		else
		if ( target.position.y < bottomline)
		{
			
		}
		else
		{
			return;
		}
		
		if ( target.position.y < bottomline )
		{
			while ( target.position.y < twocenterline )
			{
				Vector3 temppos = transform.localPosition;
				temppos.y += 1.0f;
				transform.localPosition = temppos;
			}
		}
		if ( target.position.y > topline )
		{
			while ( target.position.y > twocenterline )
			{
				Vector3 temppos = transform.localPosition;
				temppos.y -= 1.0f;
				transform.localPosition = temppos;
			}
		}
	}
	
	void btnShowMeClick()
	{
		SetMineTop();
	}
	void btnExitClick()
	{
		Application.LoadLevel("SelectLevel");
		
		// Clearing the shared lists means a later board does not show these entries unless the
		// lists are filled again.
		GameFacebook.userListNames.Clear();
		GameFacebook.userAvatarStrs.Clear();
		GameFacebook.userListScores.Clear();
	}
	
	IEnumerator LoadAvatar(int itemIndex, string url)
    {
    	
        WWW www = new WWW(url);
        // Yielding the WWW resumes only after the download ends, so the 4 s loop below finds
        // isDone already true.
        yield return www;
        float elapsedTime = 0.0f;
        while (!www.isDone)
        {	
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= 4.0f) 
            {
                break;
            }
            yield return null; 
        }
        // A failed download keeps the placeholder sprite.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        GameObject obj = (GameObject)itemList[itemIndex];
        Material newmat = new Material( Shader.Find("Unlit/Transparent Colored"));
        newmat.mainTexture = www.texture;
        obj.transform.FindChild("texAvatar").GetComponent<UITexture>().material = newmat;
        
        // The downloaded picture goes on texAvatar, and the placeholder sprite is hidden by
        // setting its alpha to 0.
        obj.transform.FindChild("spriteAvatar").GetComponent<UISprite>().alpha = 0.0f;
    }
}
