// Stand-in for the NGUI UI kit: widgets (UIRect, UIWidget, UILabel, UISprite, UITexture), UIPanel, UIRoot and UIAnchor.
using System.Collections;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	Color mColor = Color.white;
	int mWidth = 100, mHeight = 100;
	public bool autoResizeBoxCollider;
	public int depth { get; set; }
	public Color color { get => mColor; set => mColor = value; }
	public override float alpha { get => mColor.a; set => mColor.a = value; }
	public int width { get => mWidth; set { mWidth = Mathf.Max(2, value); ResizeCollider(); } }
	public int height { get => mHeight; set { mHeight = Mathf.Max(2, value); ResizeCollider(); } }
	public Vector2 relativeSize => Vector2.one;
	public Vector2 localSize => new Vector2(mWidth, mHeight);

	/// <summary>
	/// Corners are taken around the transform's origin, as if every widget's pivot were its center.
	/// NGUI shifts them by the widget's pivot, so widgets with a left or top pivot get other
	/// corners here.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x = mWidth * 0.5f, y = mHeight * 0.5f;
			var t = transform;
			return new[] { t.TransformPoint(-x, -y, 0f), t.TransformPoint(-x, y, 0f), t.TransformPoint(x, y, 0f), t.TransformPoint(x, -y, 0f) };
		}
	}

	void ResizeCollider()
	{
		var box = autoResizeBoxCollider ? GetComponent<BoxCollider>() : null;
		if (box != null) box.size = new Vector3(mWidth, mHeight, box.size.z);
	}
}

public class UILabel : UIWidget
{
	string mText = "";
	public string text { get => mText; set => mText = value ?? ""; }
}

public class UISprite : UIWidget
{
	float mFillAmount = 1f;
	public string spriteName;
	public float fillAmount { get => mFillAmount; set => mFillAmount = Mathf.Clamp01(value); }
}

public class UITexture : UIWidget
{
	Texture mTexture;
	public Material material;
	public Texture mainTexture
	{
		get => mTexture != null ? mTexture : material != null ? material.mainTexture : null;
		set => mTexture = value;
	}
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	public Vector4 clipRange;
	public Vector2 clipOffset;
	public override float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	bool clipped => clipRange.z > 0f && clipRange.w > 0f;
	public float width => GetViewSize().x;

	public Vector2 GetViewSize()
	{
		if (clipped) return new Vector2(clipRange.z, clipRange.w);
		var root = GetComponentInParent<UIRoot>();
		float h = root != null ? root.activeHeight : Screen.height;
		return new Vector2(h * Screen.width / Screen.height, h);
	}

	public Vector4 finalClipRegion
	{
		get
		{
			var size = GetViewSize();
			return clipped ? new Vector4(clipRange.x + clipOffset.x, clipRange.y + clipOffset.y, size.x, size.y) : new Vector4(clipOffset.x, clipOffset.y, size.x, size.y);
		}
	}

	/// <summary>
	/// Empty in this stub. NGUI's panel rebuilds and redraws its widgets here.
	/// </summary>
	public void Refresh() { }

	public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
	{
		var r = finalClipRegion;
		float hx = r.z * 0.5f, hy = r.w * 0.5f;
		var min = new Vector2(float.MaxValue, float.MaxValue);
		var max = new Vector2(float.MinValue, float.MinValue);
		foreach (var p in new[] { a, b, c, d })
		{
			var l = transform.InverseTransformPoint(p);
			min = Vector2.Min(min, l);
			max = Vector2.Max(max, l);
		}
		return max.x >= r.x - hx && max.y >= r.y - hy && min.x <= r.x + hx && min.y <= r.y + hy;
	}

	public bool IsVisible(UIWidget w)
	{
		if (!clipped) return true;
		var c = w.worldCorners;
		return IsVisible(c[0], c[1], c[2], c[3]);
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }
	public Scaling scalingStyle;
	public int manualHeight = 720, minimumHeight = 320, maximumHeight = 1536;

	/// <summary>
	/// FixedSizeOnMobiles is treated as FixedSize on every platform here. NGUI uses manualHeight
	/// for it only in mobile builds and the pixel-perfect clamp elsewhere. For example, on a
	/// desktop screen 1080 high, NGUI gives 1080, but this stub gives 720.
	/// </summary>
	public int activeHeight => scalingStyle != Scaling.PixelPerfect ? manualHeight : Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);

	void Update()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset, pixelOffset;

	public void forceUpdate() => Update();

	// Under a UIRoot: at that side of the root's area; else at that side of the screen as the camera that draws this layer shows it.
	void Update()
	{
		var root = GetComponentInParent<UIRoot>();
		var cam = root == null ? NGUITools.FindCameraForLayer(gameObject.layer) : null;
		float ax = side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft ? 0f : side == Side.TopRight || side == Side.Right || side == Side.BottomRight ? 1f : 0.5f;
		float ay = side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight ? 0f : side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;
		Vector3 p;
		if (cam != null)
		{
			var r = cam.pixelRect;
			p = cam.ScreenToWorldPoint(new Vector3(r.x + (ax + relativeOffset.x) * r.width + pixelOffset.x, r.y + (ay + relativeOffset.y) * r.height + pixelOffset.y, cam.WorldToScreenPoint(transform.position).z));
		}
		else
		{
			float h = root != null ? root.activeHeight : Screen.height, w = h * Screen.width / Screen.height, px = h / Screen.height;
			p = new Vector3((ax - 0.5f + relativeOffset.x) * w + pixelOffset.x * px, (ay - 0.5f + relativeOffset.y) * h + pixelOffset.y * px, 0f);
			if (root != null) p = root.transform.TransformPoint(p);
		}
		p.z = transform.position.z;
		transform.position = p;
		if (runOnlyOnce) enabled = false;
	}
}
