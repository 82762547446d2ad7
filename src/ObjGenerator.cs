using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// While enabled, makes a copy of a random prefab every interval.x to interval.y seconds at a random
/// point within range of itself, left in the world (so the moving backdrop passes it), and destroys
/// each copy lifeTime seconds later; disabling destroys the copies still there.
/// </summary>
public class ObjGenerator : MonoBehaviour {
	public GameObject[] prefabs;
	public Vector2 interval = new Vector2(.5f, 1.5f);
	public Vector3 range = new Vector3(5f, 2f, 0f);
	public float lifeTime = 5f;
	
	private float next;
	private readonly List<GameObject> objs = new List<GameObject>();
	private readonly List<float> ends = new List<float>();
	
	void Update () {
		float now = Time.time;
		while(ends.Count > 0 && ends[0] <= now) {
			DestroyCopy(0);
		}
		if(prefabs.Length == 0 || now < next) {
			return;
		}
		next = now + Random.Range(interval.x, interval.y);
		Vector3 p = transform.position + new Vector3(Random.Range(-range.x, range.x), Random.Range(-range.y, range.y), Random.Range(-range.z, range.z));
		objs.Add(Instantiate(prefabs[Random.Range(0, prefabs.Length)], p, Quaternion.identity) as GameObject);
		ends.Add(now + lifeTime);
	}
	
	void OnDisable () {
		while(objs.Count > 0) {
			DestroyCopy(0);
		}
	}
	
	private void DestroyCopy(int i) {
		Destroy(objs[i]);
		objs.RemoveAt(i);
		ends.RemoveAt(i);
	}
}
