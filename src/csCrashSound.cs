/*
 * Plays the crash sound on request. A call restarts the sound only if it has already played for at
 * least two seconds. Update times the current play, so overlapping crashes don't restart it every
 * frame.
 */
using UnityEngine;

public class csCrashSound : MonoBehaviour {
	public Transform SndGo = null;
	private float playingtime;
	// Use this for initialization
	void Start () {
		playingtime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if(SndGo.audio.isPlaying)		
		{
			playingtime += Time.deltaTime;
		}
		else
		{
			playingtime = 0.0f;
		}
	}
	
	public void playSound()
	{
		if(SndGo.audio.isPlaying == false)
		{
			SndGo.audio.Play();
		}
		else
		{
			// playingtime counts up in Update only while the source plays, so a hit 1.5 seconds
			// into the sound is ignored and a hit at 2.1 seconds restarts it.
			if(playingtime >= 2.0f)
			{
				playingtime = 0;
				SndGo.audio.Stop();
				SndGo.audio.Play();
			}
		}
	}
}
