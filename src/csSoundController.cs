/*
 * Gives an AudioSource a fade-out. Stop begins the fade from volume 1, Update lowers the volume by
 * 0.06 per frame and halts playback once it drops below 0.06, and Play cancels any fade and
 * restores full volume.
 */
using UnityEngine;
using P31RestKit;

public class csSoundController : MonoBehaviour {
	private Transform	myTransform;
	private float 		curVolume;
	private bool		stopstart;
	private float 		ConstDecreaseVolume = 0.06f;		// 사운드 감소량
	
	void Start()
	{
		curVolume = 0;
		myTransform = transform;
		stopstart = false;
	}
	
	void Update()
	{
		if(stopstart) {
			curVolume -= ConstDecreaseVolume;
			// Starting from 1, the volume reaches 0.04 on the 16th frame, so playback stops then.
			if(curVolume < ConstDecreaseVolume) {
				myTransform.audio.Stop();
				stopstart = false;
			} else {
				myTransform.audio.volume = curVolume;
			}
		}
	}
	
	public void Play()
	{
		if(myTransform.audio.isPlaying) {
			stopstart = false;
			// A source already at full volume is left alone; one that was part-way through a fade
			// jumps back to 1.
			if(myTransform.audio.volume > 0.9f) {
				return;
			}
			myTransform.audio.volume = 1f;
		} else {
			myTransform.audio.Play();
			myTransform.audio.volume = 1f;
			stopstart = false;
		}
	}
	
	public void Stop()
	{
		if(stopstart) { // Stop 이미 하고 있으면
			return;
		}
		if(!myTransform.audio.isPlaying) {
			return;
		}
		stopstart = true;
		curVolume = 1f;
	}
}
