/*
 * Pulses a UISprite's alpha up and down between about 0.5 and 1 until SetStopAndFlash is called.
 * After that the sprite stays fully opaque, and the attached particle system, stopped in Start, is
 * started once.
 */
using UnityEngine;

/// <summary>
/// 파티클 깜박임 효과 코드
/// </summary>
public class csBonousFlash : MonoBehaviour {
	
	private float     	curAlpha      = 0.3f;
	private float		increase	  = 0.06f;
	private bool		directInc	  = true;
	private Transform	myTransform;
	private bool		fStopFlash;
	private bool		fParticleStart;
	private UISprite	spriteUI;
	
	// Use this for initialization
	void Start () 
	{
		curAlpha = 0.5f;
		directInc = true;
		
		myTransform = this.transform;
		fStopFlash = false;
		fParticleStart = false;
		spriteUI = this.GetComponent<UISprite>();
		myTransform.GetComponent<ParticleSystem>().Stop();
	}
	
	// Update is called once per frame
	void Update () 
	{
		Color col = spriteUI.color;
		
		if (fStopFlash)
		{
			if (fParticleStart)
			{
				fParticleStart = false;
				myTransform.GetComponent<ParticleSystem>().Play();
			}
			col.a = 1.0f;
			spriteUI.color = col;
			return;
		}
		
		// The direction flips only after alpha passes a bound, so it overshoots by up to one 0.06
		// step, such as 0.98, 1.04 and then back to 0.98.
		curAlpha += increase * GetOffset();
		if (curAlpha < 0.5f) 
			directInc = true;
		else if (curAlpha > 1.0f) 
			directInc = false;
		
		col.a = curAlpha;
		
		spriteUI.color = col;
	}
	
	public void SetStopAndFlash()
	{
		fStopFlash = true;
		fParticleStart = true;
	}
	private float GetOffset() 
	{
		if (directInc == true)
			return 1.0f;
		else 
			return -1.0f;
	}
}
