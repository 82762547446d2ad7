using UnityEngine;

/// <summary>
/// A gentle bob: while enabled the object rises and sinks by Height once every Period seconds
/// around where it was when enabled. It moves by the change of its offset each frame, so a tween
/// moving the object at the same time still gets its way.
/// </summary>
public class AutoBalloon : MonoBehaviour
{
	public float Height = 6f;
	public float Period = 2f;

	private float time;
	private float offset;

	private void OnEnable()
	{
		time = 0;
		offset = 0;
	}

	private void Update()
	{
		time += Time.deltaTime;
		float y = Height * Mathf.Sin(time * 2 * Mathf.PI / Period);
		Vector3 pos = transform.localPosition;
		pos.y += y - offset;
		transform.localPosition = pos;
		offset = y;
	}
}
