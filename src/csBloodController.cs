/*
 * Drives a colour tint on the first object tagged BloodView. Public calls set red, blue, black or
 * white intensities; each frame red, blue and black fade by decreaseStep, while white ramps up to
 * 1 and then back down. InitStart must be called to find the overlay, and until then Update does
 * nothing. fCanChange is true from the moment white peaks until it has faded out.
 */
using UnityEngine;

/// <summary>
/// 인게임 HP 표시 코드
/// </summary>
public class csBloodController : MonoBehaviour {

	float decreaseStep = 0.04f;
	float whDecrease = 0.02f;
	float rAlpha = 0.0f;//red
	float bAlpha = 0.0f;//blue
	float blAlpha = 0.0f;//black
	float whAlpha = 0.0f;//white
	bool fwhUp = false;
	public bool fCanChange = false;
	
	Color nowcol = new Color(0, 0, 0, 0);
	
	Transform blood;
	
	// Use this for initialization
	void Start () {
	
	}

	public void InitStart()
	{
		decreaseStep = 0.06f;
		nowcol = new Color(0,0,0,0);
		
		GameObject[] bloodViews = GameObject.FindGameObjectsWithTag("BloodView");
		if (bloodViews.Length > 0) {
			blood = bloodViews[0].transform;
		}
	}

	// Update is called once per frame
	void Update () {
		if (!blood)
			return;
		if (rAlpha < 0.0f && bAlpha < 0.0f && blAlpha < 0.0f && whAlpha < 0.0f)
			return;
		rAlpha -= decreaseStep;
		if (rAlpha < 0.0f)
			rAlpha = 0.0f;
		bAlpha -= decreaseStep;
		if (bAlpha < 0.0f)
			bAlpha = 0.0f;
		blAlpha -= decreaseStep;
		if (blAlpha < 0.0f)
			blAlpha = 0.0f;
		
		// White rises 0.02 per frame from ChangeMode's 0.01, so it passes 1 after 50 frames and
		// then falls back to 0 over roughly another 50.
		if (whAlpha > 0.0f && fwhUp) {
			whAlpha += whDecrease;
			if (whAlpha > 1.00f) {
				fwhUp = false;
				whAlpha = 1.00f;
				fCanChange = true;
			}
		}
		else if (whAlpha > 0.0f && !fwhUp) {
			whAlpha -= whDecrease;
			if (whAlpha < 0.0f) {
				fwhUp = false;
				whAlpha = 0.0f;
				fCanChange = false;
			}
		}
		
		SetColor(rAlpha,bAlpha,blAlpha,whAlpha);
		blood.renderer.material.color = nowcol;
	}
	
	public void ChangeMode()
	{
		whAlpha = 0.01f;
		fwhUp = true;
		fCanChange = false;
	}
	public void SmallHealthDown()
	{
		rAlpha = 0.3f;
	}
	public void HealthDown()
	{
		rAlpha = 1.0f;
	}
	public void Dangerous()
	{
		bAlpha = 0.3f;//Dangerous 상태
	}
	public void BlackMarkUp()
	{
		blAlpha = 1.0f;
	}
	public void FullDangerous()
	{
		bAlpha = 0.7f;//Dangerous 상태
	}
	
	void SetColor(float r, float b, float bl ,float wh)
	{
		if (wh > 0.0f) {
			nowcol.r = 1.00f;
			nowcol.g = 1.00f;
			nowcol.b = 1.00f;
			nowcol.a = wh;
			return;
		}
		// White overrides the other channels; otherwise the largest of red, blue and black wins,
		// with ties going to red and then blue, and that value becomes the alpha.
		if (r >= b && r >= bl) {
			nowcol.r = 1.00f;
			nowcol.g = 0.00f;
			nowcol.b = 0.00f;
			nowcol.a = r;
			return;
		}
		if (b >= r && b >= bl) {
			nowcol.r = 0.00f;
			nowcol.g = 0.40f;
			nowcol.b = 1.00f;
			nowcol.a = b;
			return;
		}
		if (bl >= r && bl >= b) {
			nowcol.r = 0.00f;
			nowcol.g = 0.00f;
			nowcol.b = 0.00f;
			nowcol.a = bl;
			return;
		}
	}
}
