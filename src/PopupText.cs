using UnityEngine;

/// <summary>
/// The level's one floating text (gold paid or won): Show puts the child "Label" at its place with
/// the text and colour, raises it by rise and fades it out over duration, then hides it.
/// </summary>
public class PopupText : MonoBehaviour {
	public static PopupText Instance;
	
	public float rise = 80f;
	public float duration = 1f;
	
	private UILabel label;
	private Vector3 startPos;
	
	void Awake () {
		Instance = this;
		label = transform.Find("Label").GetComponent<UILabel>();
		startPos = label.transform.localPosition;
		label.gameObject.SetActive(false);
	}
	
	public void Show(string text, Color color) {
		Transform t = label.transform;
		// A newer text replaces one still rising; its end must not hide the new one.
		Go.killAllTweensWithTarget(t);
		Go.killAllTweensWithTarget(label);
		label.text = text;
		label.color = color;
		t.localPosition = startPos;
		label.gameObject.SetActive(true);
		t.localPositionTo(duration, startPos + Vector3.up * rise);
		Go.to(label, duration, new GoTweenConfig().floatProp("alpha", 0).onComplete(c => {
			label.gameObject.SetActive(false);
		}));
	}
}
