// Stand-in for the NGUI UI kit: controls (UIScrollView, UIGrid, UIInput, UISlider, UIToggle, UIImageButton), UICamera, NGUITools and EventDelegate.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }
	public Movement movement = Movement.Horizontal;
	public UIPanel panel => GetComponent<UIPanel>();

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	/// <summary>
	/// Moves the content by the touch's delta at once, scaled to the root's height. NGUI's scroll
	/// view also keeps momentum, springs back and keeps the content within the panel's bounds; none
	/// of that happens here.
	/// </summary>
	public void Drag()
	{
		var root = GetComponentInParent<UIRoot>();
		var d = UICamera.currentTouch.delta * (root != null ? (float)root.activeHeight / Screen.height : 1f);
		MoveRelative(new Vector3(movement == Movement.Vertical ? 0f : d.x, movement == Movement.Horizontal ? 0f : d.y, 0f));
	}

	public void ResetPosition()
	{
		var widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return;
		float left = float.MaxValue, top = float.MinValue;
		foreach (var w in widgets)
			foreach (var c in w.worldCorners)
			{
				var p = transform.InverseTransformPoint(c);
				left = Mathf.Min(left, p.x);
				top = Mathf.Max(top, p.y);
			}
		var r = panel.finalClipRegion;
		MoveRelative(new Vector3(movement == Movement.Vertical ? 0f : r.x - r.z * 0.5f - left, movement == Movement.Horizontal ? 0f : r.y + r.w * 0.5f - top, 0f));
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
	public Arrangement arrangement;
	public Sorting sorting;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool hideInactive = true, repositionNow;
	public Comparison<Transform> onCustomSort;

	void Start() => Reposition();

	void Update()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		var list = new List<Transform>();
		foreach (Transform t in transform) if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		else if (sorting == Sorting.Custom && onCustomSort != null) list.Sort(onCustomSort);
		int x = 0, y = 0;
		foreach (var t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>
/// Text changes only through value or text. Unlike NGUI's input, no keyboard or on-screen keyboard
/// is read, so typing never reaches it.
/// </summary>
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public UILabel label;
	public int characterLimit;
	public string defaultText;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";
	bool mInit;

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (label != null && defaultText == null) defaultText = label.text;
	}

	void Start() => value = mValue;

	public string value
	{
		get { Init(); return mValue; }
		set
		{
			Init();
			value ??= "";
			mValue = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
			if (label != null) label.text = mValue.Length > 0 ? mValue : defaultText;
		}
	}

	public string text { get => value; set => this.value = value; }

	public bool selected
	{
		get => UICamera.selectedObject == gameObject;
		set { if (value || selected) UICamera.selectedObject = value ? gameObject : null; }
	}

	public void Submit()
	{
		if (!isActiveAndEnabled) return;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = null;
	}
}

public class UISlider : MonoBehaviour
{
	public static UISlider current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get => mValue;
		set
		{
			value = Mathf.Clamp01(value);
			if (mValue == value) return;
			mValue = value;
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
	}

	public float sliderValue { get => value; set => this.value = value; }
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;
	public int group;
	public UIWidget activeSprite;
	public bool startsActive, optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mIsActive = true, mStarted;

	void OnEnable() => list.Add(this);
	void OnDisable() => list.Remove(this);

	void Start()
	{
		mIsActive = !startsActive;
		mStarted = true;
		Set(startsActive, true);
	}

	void OnClick()
	{
		if (enabled) value = !value;
	}

	public bool value
	{
		get => mStarted ? mIsActive : startsActive;
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone) Set(value, false);
		}
	}

	public bool isChecked { get => value; set => this.value = value; }

	void Set(bool state, bool instant)
	{
		if (mIsActive == state) return;
		if (group != 0 && state)
			foreach (var t in list.ToArray()) if (t != this && t.group == group) t.Set(false, instant);
		mIsActive = state;
		if (activeSprite != null)
		{
			if (instant || !isActiveAndEnabled) activeSprite.alpha = state ? 1f : 0f;
			else TweenAlpha.Begin(activeSprite.gameObject, 0.15f, state ? 1f : 0f);
		}
		current = this;
		EventDelegate.Execute(onChange);
		current = null;
	}
}

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite, hoverSprite, pressedSprite, disabledSprite;

	public bool isEnabled
	{
		get { var col = collider; return col != null && col.enabled; }
		set
		{
			var col = collider;
			if (col == null || col.enabled == value) return;
			col.enabled = value;
			UpdateImage();
		}
	}

	void OnEnable()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		UpdateImage();
	}

	void UpdateImage() => SetSprite(!isEnabled ? disabledSprite : UICamera.hoveredObject == gameObject ? hoverSprite : normalSprite);

	void OnHover(bool isOver)
	{
		if (isEnabled) SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (pressed) SetSprite(pressedSprite);
		else UpdateImage();
	}

	void SetSprite(string sprite)
	{
		if (target != null && !string.IsNullOrEmpty(sprite)) target.spriteName = sprite;
	}
}

/// <summary>
/// Holds only static state that other code sets. Unlike NGUI's UICamera, it casts no rays and sends
/// no OnClick, OnHover, OnPress or OnDrag messages. Its only message is OnSelect, sent from the
/// selectedObject setter.
/// </summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos, lastPos, delta, totalDelta;
		public GameObject current, pressed;
	}

	public static RaycastHit lastHit;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition;
	public static GameObject hoveredObject;
	static GameObject mSelected;

	public static GameObject selectedObject
	{
		get => mSelected;
		set
		{
			if (mSelected == value) return;
			if (mSelected != null) mSelected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			mSelected = value;
			if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// Empty in this stub. NGUI tells every UIRect under the object that its parent changed, so
	/// anchors and panels recompute.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go) { }

	// The camera that draws LAYER: of the enabled cameras whose culling mask holds it, the one drawn last (highest depth).
	public static Camera FindCameraForLayer(int layer) => Camera.allCameras.Where(c => (c.cullingMask & 1 << layer) != 0).OrderByDescending(c => c.depth).FirstOrDefault();
}

[Serializable]
public class EventDelegate
{
	public delegate void Callback();
	public MonoBehaviour target;
	public string methodName;
	Callback mCallback;

	public EventDelegate(Callback call) { mCallback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute()
	{
		if (mCallback != null) mCallback();
		else if (target != null) target.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(target, null);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list != null) foreach (var d in list.ToArray()) d.Execute();
	}

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static void Add(List<EventDelegate> list, Callback callback) => list.Add(new EventDelegate(callback));
}
