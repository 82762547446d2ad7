/*
 * Shows the loading screen. Load activates the screen and its parent, starts an asynchronous level
 * load, destroys every IceTimer and enables Update. Update then spins the circle and the fan at
 * their per-second speeds until RemoveSelf hides the screen.
 */
using UnityEngine;
using IceEngine.Utils;

[RequireComponent(typeof(AsyncLoader))]
public class Loading : MonoBehaviour {
	
	void Awake() {
		circle = transform.Find("Circle");
		fan = transform.Find("Fan");
	}
	
	public void Load(string level) {
		transform.parent.gameObject.SetActiveSelf(true);
		CommonUtil.SetActiveRecursively(gameObject, true);
		loader.AsyncLoadLevel(level);
		IceEngine.Timer.IceTimer.DestroyAll();
		enabled = true;
	}
	
	void Update() {
		circle.Rotate(Vector3.forward * Time.deltaTime * circleSpeed);
		fan.Rotate(Vector3.forward * Time.deltaTime * fanSpeed);
	}

	public AsyncLoader loader {
		get {
			// Looked up once and cached; RequireComponent ensures the component exists.
			if(_loader == null) {
				_loader = GetComponent<AsyncLoader>();
			}
			return _loader;
		}
	}
	
	public void RemoveSelf() {
		CommonUtil.SetActiveRecursively(gameObject, false);

	}
	
	private Transform circle,fan;
	
	public float circleSpeed, fanSpeed;
	
	private AsyncLoader _loader = null;
}
