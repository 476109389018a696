/*
 * Holds one player's saved state as plain public fields, filled by SaveStructure.GameItems when
 * loading and read back when saving. The constructor sets the defaults a player gets when no save
 * file exists.
 */
using UnityEngine;
public class csUserData
{
    public string Name;
    public string Password;

    public float Score;
    public float Health;

    /// <summary>
    /// Values packed by SaveStructure must stay within 0..19, and Reserve1 within 0..9, to survive
    /// a save.
    /// </summary>
    public int BlackMarks;
    public int Licence;
	public int BusType ;
    public int LevelMark;
    public int Reserve1;

    public float RemainScore;
    public int RemainBlackMarks;

    public float CurrentScore;
    public float LastUpdateScore;
    public int LastUpdateLicence;
    public int LastMaxLicence;
	public int LastExperience;

    public bool fValiable;
    public int PassedLevel;

    public csUserData()
    {
        fValiable = true;
        Name = "guest";
        Password = "guestsuccess";
        Score = 1000f;
        Health = 1f;
        BlackMarks = 0;
        BusType = 0;
        LevelMark = 0;
        Reserve1 = 0;
        Licence = 1;

        RemainScore = 0f;
        CurrentScore = 0f;
        RemainBlackMarks = 0;

        LastUpdateScore = 0f;
        LastUpdateLicence = 0;
        LastMaxLicence = 0;
		LastExperience = 0;
        
        PassedLevel = 0;
    }
}
