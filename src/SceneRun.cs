/*
 * Scrolls a looping strip of scene tiles and keeps the car weaving between random lanes. Each
 * FixedUpdate moves the move transform back along -z, sends the first tile in scenes past the last
 * one when needed, and starts a new turn once the last one has ended. Hide and Show switch this
 * object and move's Car, EffectGen and Camera children together.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneRun : MonoBehaviour {
	
	
	private bool isTweening;
	
	private float _deltaPosition;
	private float _width;
	
	public Transform move;
	public Transform car;
	
	public Vector2 car_move_x_range;
	
	public float speed;
	public List<Transform> scenes;
	
	void Awake () {
		enabled = true;
		
		// Needs at least one tile. The starting z gap between the last tile and move is what each
		// recycle waits to reach again.
		var box = scenes[scenes.Count - 1];
		_deltaPosition = Mathf.Abs(box.position.z - move.position.z);
		_width = box.GetComponent<MeshRenderer>().bounds.size.z - 1f;
	}

	void FixedUpdate () {
		var box = scenes[scenes.Count - 1];
		
		move.Translate(Vector3.back * Time.deltaTime * speed);
		if(Mathf.Abs(box.position.z - move.position.z) <= _deltaPosition ) {
			var f = scenes[0]; 
			var v = f.position;
			// The first tile goes one _width past the last tile along -z. _width is the tile's
			// depth minus 1, so neighbouring tiles overlap by one unit.
			v.z = box.position.z - _width;
			f.position = v;
			// Moving the tile to the end of the list keeps index 0 as the next tile to recycle and
			// the last index as the farthest.
			scenes.RemoveAt(0);
			scenes.Add(f);
		}
		
		if(!isTweening) {
			StartTurn();
		}

	}
	
	public void StartTurn() {
		isTweening = true;
		var v = car.localPosition;
		var  targetX = Random.Range(car_move_x_range.x, car_move_x_range.y);
		var dx = v.x - targetX;
		// For a range of (-2, 2), with the car at 0 and target 1: dx = -1 and scale = 0.25, so the
		// yaw turns to 265 over 0.475 s and the slide takes 1.125 s.
		var scale = (dx < 0 ? -dx : dx) / (car_move_x_range.y - car_move_x_range.x);
		v.x = targetX;
		
		Go.to(car, Mathf.Lerp(.3f, 1f, scale), new GoTweenConfig().localRotation(Quaternion.Euler(new Vector3(0, dx < 0 ? 265 : 275, 0))));
		// isTweening clears only after the car has straightened back to 270, so FixedUpdate starts
		// the next turn only then.
		car.localPositionTo(Mathf.Lerp(.5f, 3f, scale), v).setOnCompleteHandler((c) => {
			Go.to(car, .3f, new GoTweenConfig().localRotation(Quaternion.Euler(new Vector3(0, 270, 0))).onComplete((cc) => {
				isTweening = false;
			}));
		});
	}
	
	
	public void Hide() {
		gameObject.SetActiveRecursively(false);
		move.Find("Car").gameObject.SetActiveRecursively(false);
		move.Find("EffectGen").gameObject.active = false;
		move.Find("EffectGen").GetComponent<ObjGenerator>().enabled = false;
		move.Find("Camera").gameObject.active = false;
	}
	
	public void Show() {
		gameObject.SetActiveRecursively(true);
		move.Find("Car").gameObject.SetActiveRecursively(true);
		move.Find("EffectGen").gameObject.active = true;
		move.Find("EffectGen").GetComponent<ObjGenerator>().enabled = true;
		move.Find("Camera").gameObject.active = true;
	}
}
