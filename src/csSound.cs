/*
 * Chooses each frame which of three engine loops plays, from csGlobal's throttle, brake and speed.
 * The accelerator loop wins while Motor is positive, and the brake loop plays while braking above
 * speed 0.1. Otherwise the idle engine plays whenever speed is positive. Stops go through
 * csSoundController's fade, while fSoundOff halts all three AudioSources at once.
 */
using UnityEngine;
using P31RestKit;

public class csSound : MonoBehaviour {
	public Transform 	SndEngineGO;
	public Transform	SndAccelerGO;
	public Transform	SndBrakeGO;
	
	private csGlobal 		gValue;
	private csSoundController 		SndCtlEngine;	// 평상시	
	private csSoundController 		SndCtlAcceler;	// 엑셀
	private csSoundController 		SndCtlBrake;		// 브레이크
	
	public bool			fSoundOff;
	private bool 		Inited = false;
	
	void Start()
	{
		gValue = GetComponent<csGlobal>();
		SndEngineGO.audio.Play();
		SndCtlEngine = SndEngineGO.GetComponent<csSoundController>();
		SndCtlAcceler = SndAccelerGO.GetComponent<csSoundController>();
		SndCtlBrake = SndBrakeGO.GetComponent<csSoundController>();
	}
	
	void InitStart()
	{
		Inited = true;
		if(!fSoundOff) {
			SndEngineGO.audio.Play();
		}
	}
	
	void Update()
	{
		if(!fSoundOff) {
			if(gValue.Motor > 0) {
				SndCtlAcceler.Play();
				SndCtlBrake.Stop();
				SndCtlEngine.Stop();
			} else if(gValue.Brake > 0) {
				// 브레이크
				if(gValue.curSpeed_s > 0.1f) {
					// Braking at a near standstill falls back to the idle engine sound.
					SndCtlBrake.Play();
					SndCtlEngine.Stop();
				} else {
					SndCtlBrake.Stop();
					SndCtlEngine.Play();
				}
				SndCtlAcceler.Stop();
			} else {
				if(gValue.curSpeed_s > 0) {
					SndCtlEngine.Play();
				} else {
					SndCtlEngine.Stop();
				}
				SndCtlAcceler.Stop();
				SndCtlBrake.Stop();
			}		
		} else {
			SndEngineGO.audio.Stop();
			SndBrakeGO.audio.Stop();
			SndAccelerGO.audio.Stop();
		}
	}
}
