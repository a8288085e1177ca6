// Stand-in for NGUI's UIButton, UIInput, UISlider and UIGrid (not the real NGUI).
using System.Collections.Generic;
using UnityEngine;

// A tap sends OnClick to the object: the onClick actions run while the button and its collider are enabled.
public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public List<EventDelegate> onClick = new List<EventDelegate> ();

	public bool isEnabled {
		get {
			if (!enabled || !gameObject.activeInHierarchy)
				return false;
			BoxCollider box = GetComponent<BoxCollider> ();
			return box == null || box.enabled;
		}
	}

	void OnClick ()
	{
		if (isEnabled)
			EventDelegate.Execute (onClick);
	}
}

// The typed value is shown in the label; while it is empty, the label shows its default text.
public class UIInput : MonoBehaviour
{
	public UILabel label;
	[SerializeField] string mValue = "";
	string mDefaultText;

	void Start ()
	{
		Init ();
	}

	// The default text is what the label showed when the input started.
	void Init ()
	{
		if (mDefaultText == null && label != null)
			mDefaultText = label.text;
	}

	public string value {
		get { return mValue; }
		set {
			Init ();
			mValue = value ?? "";
			if (label != null)
				label.text = mValue == "" ? mDefaultText : mValue;
		}
	}
}

// Setting the value (kept within 0..1) runs the onChange actions.
public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate> ();
	[SerializeField] float mValue = 1f;

	public float value {
		get { return mValue; }
		set {
			// Runs onChange even when the value does not change; NGUI's slider runs it only on a
			// change.
			mValue = UIWidget.Clamp01 (value);
			EventDelegate.Execute (onChange);
		}
	}
}

// Enabled, it lays its children out in a row, cellWidth apart, on its next frame, then switches itself off.
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	void Start ()
	{
		Reposition ();
	}

	void Update ()
	{
		Reposition ();
	}

	void Reposition ()
	{
		Transform t = transform;
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild (i);
			child.localPosition = new Vector3 (i * cellWidth, 0f, child.localPosition.z);
		}
		enabled = false;
	}
}
