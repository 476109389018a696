// Stand-in for the NGUI widgets the game scripts use (UIWidget, UILabel, UISprite, UITexture,
// UIButton, UITweener, TweenPosition, UIGrid, NGUITools): they hold what the scripts set, and a
// label's text or a sprite's name that changes is reported to the host. UIGrid.Reposition lays
// its children out in one column.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	Color colorField = new Color(1, 1, 1, 1);

	public Material material;

	public Color color
	{
		get { return colorField; }
		set { colorField = value; }
	}

	public float alpha
	{
		get { return colorField.a; }
		set { colorField.a = value; }
	}
}

public class UILabel : UIWidget
{
	string textField = string.Empty;

	public string text
	{
		get { return textField; }
		set
		{
			if (textField != value)
			{
				textField = value;
				Host.Shown("label", this, value ?? string.Empty);
			}
		}
	}
}

public class UISprite : UIWidget
{
	string spriteNameField = string.Empty;

	public string spriteName
	{
		get { return spriteNameField; }
		set
		{
			if (spriteNameField != value)
			{
				spriteNameField = value;
				Host.Shown("sprite", this, value ?? string.Empty);
			}
		}
	}
}

public class UITexture : UIWidget
{
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

/// <summary>
/// Play switches the tween on in the given direction.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	internal bool forward = true;

	public void Play(bool forward)
	{
		this.forward = forward;
		enabled = true;
	}
}

public class TweenPosition : UITweener
{
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100f;

	/// <summary>
	/// One column from the grid's origin downwards, in child order.
	/// </summary>
	public void Reposition()
	{
		int row = 0;
		for (int i = 0; i < transform.children.Count; i++)
		{
			Transform child = transform.children[i];
			if (!child.destroyed)
			{
				child.localPosition = new Vector3(0f, -cellHeight * row, 0f);
				row++;
			}
		}
	}
}

public static class NGUITools
{
	/// <summary>
	/// Both ends included.
	/// </summary>
	public static int RandomRange(int min, int max)
	{
		return min == max ? min : Random.Range(min, max + 1);
	}
}
