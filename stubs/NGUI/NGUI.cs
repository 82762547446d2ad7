// Stand-in for the UI toolkit (NGUI) and its HUD Text add-on, written from how the game's scripts
// call it. Widgets only keep what the code sets (text, colour, alpha, height, fill, slider value,
// sprite-animation frame, input text); UIWidget.list holds the enabled widgets. UICamera keeps the
// touch state and gives the host the click the toolkit would raise (UICamera.Click).
// Left out: atlases, fonts, drawing, layout, anchors, panels' clipping, the toolkit's own event
// system (raycasts, hover, drag) and keyboard input.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A List with the toolkit's `size`.</summary>
public class BetterList<T> : List<T> {
	public int size { get { return Count; } }
}

public class UIWidget : MonoBehaviour {
	public static BetterList<UIWidget> list = new BetterList<UIWidget>();
	public Color color = Color.white;
	public int height;

	public float alpha {
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	protected void OnEnable() { list.Add(this); }
	protected void OnDisable() { list.Remove(this); }
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget { }

public class UIFilledSprite : UISprite {
	public float fillAmount = 1;
}

public class UISlider : MonoBehaviour {
	/// <summary>The slider whose change is being reported; the host sets it before sending the change message.</summary>
	public static UISlider current;
	public float sliderValue;
	public float value { get { return sliderValue; } set { sliderValue = value; } }
}

/// <summary>Frame-by-frame sprite animation; here it only keeps the shown frame (no playback, no atlas).</summary>
public class UISpriteAnimation : MonoBehaviour {
	public int frames;
	public int currentFrame;

	public void gotoAndStop(int frame) { currentFrame = frame; }
	public void RebuildSpriteList() { }
}

public class UIInput : MonoBehaviour {
	public string text = "";
}

public class UIButton : MonoBehaviour { }
public class UIButtonScale : MonoBehaviour { }
public class UIButtonMessage : MonoBehaviour { }
public class UIPanel : MonoBehaviour { }

public class UICamera : MonoBehaviour {
	public class MouseOrTouch {
		public Vector2 pos;
	}

	public static RaycastHit lastHit;
	public static int currentTouchID = -1;
	/// <summary>Presses that are down: the mouse's button 0 while it is held.</summary>
	public static int touchCount { get { return Input.GetMouseButton(0) ? 1 : 0; } }
	static Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
	static List<UICamera> cameras = new List<UICamera>();

	/// <summary>The camera of the first UI camera, else the main camera.</summary>
	public static Camera mainCamera {
		get { return cameras.Count > 0 ? cameras[0].GetComponent<Camera>() : Camera.main; }
	}

	public static MouseOrTouch GetTouch(int id) {
		MouseOrTouch t;
		if (!touches.TryGetValue(id, out t)) touches[id] = t = new MouseOrTouch();
		return t;
	}

	/// <summary>The click the toolkit raises on a widget's collider: lastHit on it, then the message
	/// to the object and upwards, as the button's message component sends it.</summary>
	public static void Click(GameObject go, string message = "OnClick") {
		Collider c = go.GetComponent<Collider>();
		if (c == null) c = go.AddComponent<BoxCollider>();
		RaycastHit hit = new RaycastHit();
		hit.collider = c;
		hit.point = go.transform.position;
		lastHit = hit;
		go.SendMessageUpwards(message, SendMessageOptions.DontRequireReceiver);
	}

	void Awake() { cameras.Add(this); }
	void OnDestroy() { cameras.Remove(this); }
}

public static class NGUITools {
	/// <summary>A copy of the prefab under the parent, at its local origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab) {
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null) {
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}
}

/// <summary>Floating HUD text: keeps each entry and logs it (nothing is drawn).</summary>
public class HUDText : MonoBehaviour {
	public float interval;
	public List<string> entries = new List<string>();

	public void Add(object obj, Color c, float stayDuration) {
		entries.Add(obj.ToString());
		Debug.Log("HUDText: " + obj);
	}
}

public class HUDRoot : MonoBehaviour {
	public static GameObject go;

	void Awake() { go = gameObject; }
}
