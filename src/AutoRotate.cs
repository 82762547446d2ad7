using UnityEngine;

/// <summary>
/// Turns its object about its up axis every frame, speed degrees a second (the garage turntable).
/// </summary>
public class AutoRotate : MonoBehaviour {
	public float speed = 30f;
	
	void Update () {
		transform.Rotate(Vector3.up * Time.deltaTime * speed);
	}
}
