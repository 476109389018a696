/*
 * Fills the result panel's NGUI labels from the csGlobal on the object tagged MainBus. Start
 * caches the child labels and hides the bonus sprite. Update keeps searching for the bus until it
 * exists, then rewrites every label each frame while the record view is on.
 */
using UnityEngine;

public class csNGUI : MonoBehaviour
{
    csGlobal      gValue;
    
    GameObject    MainBus;
	GameObject    spriteBonusOn;

	UILabel lblRoadingScore;
	UILabel lblParkingScore;

	UILabel lblRoadingBonousScore;
	UILabel lblParkingBonousScore;
	
	UILabel lblScore;
	UILabel lblAllScore;
	UILabel lblResult;

	UILabel lblLevel;
    
	void Start()
    {
		FindMainBus();
		lblRoadingScore = base.transform.FindChild("lblRoadingScore").GetComponent<UILabel>();
		lblParkingScore = base.transform.FindChild("lblParkingScore").GetComponent<UILabel>();

		lblRoadingBonousScore = base.transform.FindChild("lblRoadingBonousScore").GetComponent<UILabel>();
		lblParkingBonousScore = base.transform.FindChild("lblParkingBonousScore").GetComponent<UILabel>();
		
		lblScore = base.transform.FindChild("lblScore").GetComponent<UILabel>();
		lblAllScore = base.transform.FindChild("lblAllScore").GetComponent<UILabel>();
		lblResult = base.transform.FindChild("lblResult").GetComponent<UILabel>();

		spriteBonusOn = base.transform.FindChild("spriteBonousOn").gameObject;
		spriteBonusOn.SetActive(false);
    }
    
    void Update()
    {
        // gValue is assigned only once a MainBus is found, so nothing below runs before that.
        if(MainBus == null)
        { 
            FindMainBus();
            return;
        }

		if(!gValue.fRecordView)
			return;
			
			
		// The bonus sprite is shown once either bonus is positive and is not hidden again here.
		if(gValue.RoadBonousScore > 0 || gValue.ParkBonousScore >0)
		{
			if(spriteBonusOn.activeSelf == false)
			   spriteBonusOn.SetActive(true);
		}

		if(gValue.fSuccessLevel)
		{
			lblResult.text = "Success!";

			lblResult.text += "\nCongratulation!\nLevel Passed!";
		}
		else
		{
			// Failure text is drawn in blue; reaching the black mark limit switches the message to
			// the licence loss.
			lblResult.color = new Color(0,0,1,1);
			if(gValue.UserData.BlackMarks >= ConstValue.CMaxBlackMarks)
				lblResult.text = "You lost licence!";
			else
				lblResult.text = "Failed";
		}
		
		// Scores are cast to int, which truncates, so 12.7 shows as 12.
		int score = (int)gValue.RoadScore;
		lblRoadingScore.text = score.ToString();
		
		score = (int)gValue.RoadBonousScore;
		lblRoadingBonousScore.text = "+" +score.ToString();

		score = (int)gValue.ParkScore;
		lblParkingScore.text = score.ToString();
		
		score = (int)gValue.ParkBonousScore;
		lblParkingBonousScore.text = "+" + score.ToString();
		
		score = (int)gValue.LevelScore;
		lblScore.text = score.ToString();
		
		score = (int)gValue.UserData.Score;
		lblAllScore.text = score.ToString();
    }

    void FindMainBus()
    {
        GameObject[] tmpObj =  GameObject.FindGameObjectsWithTag("MainBus");
        // Only the first tagged object found is used.
        if (tmpObj.Length > 0)
        {
            MainBus = tmpObj[0];
        }
        
        if (MainBus == null)
            return;

		gValue = MainBus.GetComponent<csGlobal>();
    }
}
