/*
 * Holds the game's shared tuning values as static fields, plus lookups that turn a number into a
 * color, licence grade, licence sprite name, bus description or leaderboard key. The lookups do
 * not depend on one another. The sprite lookup compares against the licence fields rather than
 * fixed numbers, so changing those fields changes its mapping.
 */
using UnityEngine;

public class ConstValue
{
	
	public static int CMaxLevelCount = 20;						// Max level count , bonus level is extra
	public static int CMaxBlackMarks = 5;
	public static int gColorNum;
	
	public static int Colorcount = 7;								// color count for all level
	
	public static int BusCount = 3;
	
	public static int CVSpwanCount = 30;
	
	public static int CMinAdjustCount = 30;
	public static int CMaxAdjustCount = 50;
	
	public static int CMinAcceler = -100;
	public static int CMaxAcceler = 100;
	public static float CBrakeAccel = 100;
	
	public static int CMaxVehicleCount = 20;
	
	public static float neardist = 0.01f;					// near distance pos
	public static float CMaxCarSpeed_h = 180;
	public static float CMinCarSpeed_h = 80;
	public static float CMaxBusSpeed_h = 120;
	public static float CMinBusSpeed_h = 50;
	
	public static float ActorSlopA;
	public static float ACtorFallA;
	
	public static float StopDist = 15;
	public static float BrakeDist = 30;
	
	//Road
	public static int CMaxPieceCount = 5;
	public static int CRoadStepCount = 300;
	
	// SocialScore
	public static float SocialMaxTime = 20;
	
	// driver Licence
	public static bool fTopShowed;
	public static bool fBackShowed;
	
	public static int LearnerLicence;
	public static int ProLicence = 9;
	public static int AmateurLicence = 5;
	public static int BeginnerLicnece = 1;
	
	// driver Licence
	public static int GetLicence(float skillscore)
	{
		// Each grade needs score*licence more points than the one before, so the thresholds run
		// 100, 300, 600 and 1000. A skill score of 700 passes three of them and returns 4.
		// Anything up to 100, negatives included, returns 1.
		int score = 100;
		int totalscore = score;
		int licence = 1;
		while (totalscore < skillscore)
		{
			licence++;
			totalscore += score*licence;
		}
		
		return licence;
	}

	// set the color
	public static Color GetColor(int num)
	{
		// Numbers 0 to 6 each map to a fixed color. Channels given as 0-255 are divided by 255f
		// because Unity's Color takes values from 0 to 1. Any other number falls through to white,
		// the same as 6.
		if (num == 0)
		{
			return new Color(255/255f,220/255f,120/255f,1);
		}
		else if (num == 1)
		{
			return new Color(90/255f,180/255f,90/255f,1);
		}
		else if (num == 2)
		{
			return new Color(1.0f,0f,0f,1);
		}
		else if (num == 3)
		{
			return new Color(200/255f,130/255f,1.0f,1);
		}
		else if (num == 4)
		{
			return new Color(0f,0f,0f,1);
		}
		else if (num == 5)
		{
			return new Color(65/255f,150/255f,1.0f,1);
		}
		else if (num == 6)
		{
			return new Color(1.0f,1.0f,1.0f,1);
		}
		
		
		return new Color(1.0f,1.0f,1.0f,1);
	}
	
	public static string skuslicence = "driverlicence";
	public static string skusfine = "driverfine";
	public static string kiipID0 = "niceparking0";
	public static string kiipID1 = "niceparking1";
	
	// get licence sprite name
	public static string GetLicenceSpriteName(int licence)
	{
		
		// With the default fields, 0 or less gives learner, 1, 5 and 9 give the three champion
		// sprites, and every other value, such as 3 or 12, gives expert. GetLicence never returns
		// below 1, so its result reaches the learner branch only if LearnerLicence is raised.
		if (licence <= LearnerLicence)
		{
			return "learner";
		}
		else if (licence == BeginnerLicnece)
		{
			return "champion3";
		}
		else if (licence == AmateurLicence)
		{
			return "champion2";
		}
		else if (licence == ProLicence)
		{
			return "champion1";
		}
		else
		{
			return "expert";
		}
	}
	
	// get bus property
	public static string GetBusProperty(int bustype)
	{
		// Bus types 0 to 2 get a description; any other type returns the empty string.
		string str = string.Empty;
		if (bustype == 0)
		{
			str = "Small: Normal";
		}
		else if (bustype == 1)
		{
			str = "Medium: Driving score 20%+";
		}
		else if (bustype == 2)
		{
			str = "Large: Parking score 40%+";
		}
		
		return str;
	}
	
	public static float AdTime = 30*60;
	public static float limitAdTime = 30*60;

	public static int ADFullShowTimes = -1;			// no use full AD

	public static int name = 0;

	public static string GetLeaderboardID(int level)
	{
		// Negative levels share the bonus key and 0 to 20 each get their own key. Anything above
		// 20 returns the empty string, so a level past CMaxLevelCount has no leaderboard.
		if (level < 0)
		{
			return "LEADERBOARD_ID_BONUS";
		}
		else if (level == 0)
		{
			return "LEADERBOARD_ID_LEVEL_0";
		}
		else if (level == 1)
		{
			return "LEADERBOARD_ID_LEVEL_1";
		}
		else if (level == 2)
		{
			return "LEADERBOARD_ID_LEVEL_2";
		}
		else if (level == 3)
		{
			return "LEADERBOARD_ID_LEVEL_3";
		}
		else if (level == 4)
		{
			return "LEADERBOARD_ID_LEVEL_4";
		}
		else if (level == 5)
		{
			return "LEADERBOARD_ID_LEVEL_5";
		}
		else if (level == 6)
		{
			return "LEADERBOARD_ID_LEVEL_6";
		}
		else if (level == 7)
		{
			return "LEADERBOARD_ID_LEVEL_7";
		}
		else if (level == 8)
		{
			return "LEADERBOARD_ID_LEVEL_8";
		}
		else if (level == 9)
		{
			return "LEADERBOARD_ID_LEVEL_9";
		}
		else if (level == 10)
		{
			return "LEADERBOARD_ID_LEVEL_10";
		}
		else if (level == 11)
		{
			return "LEADERBOARD_ID_LEVEL_11";
		}
		else if (level == 12)
		{
			return "LEADERBOARD_ID_LEVEL_12";
		}
		else if (level == 13)
		{
			return "LEADERBOARD_ID_LEVEL_13";
		}
		else if (level == 14)
		{
			return "LEADERBOARD_ID_LEVEL_14";
		}
		else if (level == 15)
		{
			return "LEADERBOARD_ID_LEVEL_15";
		}
		else if (level == 16)
		{
			return "LEADERBOARD_ID_LEVEL_16";
		}
		else if (level == 17)
		{
			return "LEADERBOARD_ID_LEVEL_17";
		}
		else if (level == 18)
		{
			return "LEADERBOARD_ID_LEVEL_18";
		}
		else if (level == 19)
		{
			return "LEADERBOARD_ID_LEVEL_19";
		}
		else if (level == 20)
		{
			return "LEADERBOARD_ID_LEVEL_20";
		}
		
		return string.Empty;
	}
	
	
}
