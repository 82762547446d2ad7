using UnityEngine;

public class Tracks : MonoBehaviour {

	// Use this for initialization
	void Start () {
        createTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update () {
        // Uses real time, so a tyre mark disappears 0.8 s after Start even if timeScale is paused
        // or slowed.
        if (Time.realtimeSinceStartup - createTime >= 0.8f) {
            this.enabled = false;
            Destroy(this.gameObject);
        }
	}

    float createTime;
}
