/*
 * Shows one car at a time. Assigning idx wraps it into 1..MAX_CAR_NUM (0 becomes MAX_CAR_NUM,
 * MAX_CAR_NUM + 1 becomes 1), destroys the shown car and loads the numbered model through
 * ObjLoader. The load callback parents the model here, keeps its local position, scale and
 * rotation, and hides the loader.
 */
using UnityEngine;

[RequireComponent(typeof(AutoRotate))]
public class Garage : MonoBehaviour {
	
	public Transform car;
	public Camera camera;
	public ObjLoader loader;
		
	private int _idx = int.MinValue;
	public int idx {
		get {
			return _idx;
		}
		
		set {
			value = value < 1 ? Global.MAX_CAR_NUM : (value > Global.MAX_CAR_NUM ? 1 : value);
			if(value != _idx) {
				_idx = value;
				if(car != null) {
					Destroy(car.gameObject);
				}
				loader.Load(Global.SHOW_CAR_RES_PATH + _idx, loadComplete);
			}
		}
	}
	
	private void loadComplete(GameObject obj) {
		car = obj.transform;
		Vector3 lp = car.localPosition;
		Vector3 ls = car.localScale;
		Quaternion lr = car.localRotation;
		car.parent = transform;
		car.localPosition = lp;
		car.localScale = ls;
		car.localRotation = lr;
		loader.Hide();
	}
	
	void Update () {
	}
	

}
