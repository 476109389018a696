using UnityEngine;

/// <summary>
/// Switches between engine and brake sounds from the bus's brake input and speed.
/// </summary>
public class csBLSound : MonoBehaviour {

	public Transform SndEngineGO;
	public Transform SndAccelerGO;
	public Transform SndBrakeGO;
	
	csBLGlobal gValue;
	
	csSoundController SndCtlEngine;
	csSoundController SndCtlAcceler;
	csSoundController SndCtlBrake;
	
	public bool fSoundOff;
	
	bool Inited;
	// Use this for initialization
	void Start () {
	
		gValue = this.GetComponent<csBLGlobal>();
		SndEngineGO.audio.Play();
	
		SndCtlEngine = SndEngineGO.GetComponent<csSoundController>();
		SndCtlAcceler = SndAccelerGO.GetComponent<csSoundController>();
		SndCtlBrake = SndBrakeGO.GetComponent<csSoundController>();
	}
	
	void InitStart()
	{
		Inited = true;
		
		if ( !fSoundOff )
			SndEngineGO.audio.Play();
	}
	
	// Update is called once per frame
	void Update () {
	
		if ( gValue.fBonousLevelDone )
			return;
	
		if ( !fSoundOff )
		{
			// While braking above 0.1 the brake sound plays and the engine is stopped; below it the
			// engine plays.
			if ( gValue.Brake > 0.0f )
			{
				
				if ( gValue.curSpeed_s > 0.1f )
				{
					SndCtlBrake.Play();
					SndCtlEngine.Stop();
				}
				else
				{
					SndCtlBrake.Stop();
					SndCtlEngine.Play();
				}
			}
			else
			{
				if ( gValue.curSpeed_s > 0.0f )
				{
					SndCtlEngine.Play();
				}
				else
				{
					SndCtlEngine.Stop();
				}
			
				SndCtlBrake.Stop();
			}
		}
		else
		{
			SndEngineGO.audio.Stop();
			SndBrakeGO.audio.Stop();
		}
	}
}
