// Stand-in for NGUI's UIWidget, UILabel, UI2DSprite and UIPanel (not the real NGUI): what they show, not how.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;

	public Color color {
		get { return mColor; }
		set { mColor = value; }
	}

	// The colour's alpha, kept within 0..1.
	public float alpha {
		get { return mColor.a; }
		set { mColor.a = Clamp01 (value); }
	}

	public int depth {
		get { return mDepth; }
		set { mDepth = value; }
	}

	internal static float Clamp01 (float v)
	{
		return v < 0f ? 0f : (v > 1f ? 1f : v);
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	public string text {
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

public class UI2DSprite : UIWidget
{
	[SerializeField] Sprite mSprite;
	[SerializeField] float mFillAmount = 1f;

	public Sprite sprite2D {
		get { return mSprite; }
		set { mSprite = value; }
	}

	// Kept within 0..1, like NGUI's.
	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Clamp01 (value); }
	}
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;

	public float alpha {
		get { return mAlpha; }
		set { mAlpha = UIWidget.Clamp01 (value); }
	}
}
