// Stand-in for the tween library (GoKit), written from how the game's scripts call it. Tweens run on
// the engine's frames (Time.deltaTime), driven by a hidden behaviour on a kept object made on first
// use: position, local position, scale, local rotation, local Euler angles, a spline path, and
// float/int members by name (property or field, through reflection); eases Linear, ElasticOut and
// BackOut; completion callbacks; killing by target. A tween whose target is destroyed stops.
// Left out: delays, loops, chains, flows, pausing and the other ease types.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, ElasticOut, BackOut }

public abstract class AbstractGoTween {
	public object target;
	public float duration;
	protected float elapsed;
	protected Action<AbstractGoTween> onComplete;

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete) {
		this.onComplete = onComplete;
		return this;
	}
}

public class GoTween : AbstractGoTween {
	GoTweenConfig config;
	List<Action<float>> setters;

	public GoTween(object target, float duration, GoTweenConfig config) {
		this.target = target;
		this.duration = duration;
		this.config = config;
		onComplete = config.onCompleteHandler;
	}

	/// <summary>One frame: the start values are read on the first one; at the end the tween leaves the list, then calls back.</summary>
	internal void tick(float dt) {
		if (target is UnityEngine.Object && (UnityEngine.Object)target == null) {
			Go.remove(this);
			return;
		}
		if (setters == null) setters = config.props.ConvertAll(p => p(target));
		elapsed += dt;
		float t = Mathf.Min(elapsed / duration, 1);
		float k = ease(config.easeType, t);
		foreach (Action<float> s in setters) s(k);
		if (t >= 1) {
			Go.remove(this);
			if (onComplete != null) onComplete(this);
		}
	}

	static float ease(GoEaseType type, float t) {
		switch (type) {
			case GoEaseType.ElasticOut:
				return t <= 0 || t >= 1 ? t : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
			case GoEaseType.BackOut:
				float u = t - 1;
				return 1 + 2.70158f * u * u * u + 1.70158f * u * u;
		}
		return t;
	}
}

public class GoTweenConfig {
	/// <summary>Each property: given the target at the tween's first frame, the setter of an eased 0..1 progress.</summary>
	internal List<Func<object, Action<float>>> props = new List<Func<object, Action<float>>>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal Action<AbstractGoTween> onCompleteHandler;

	GoTweenConfig add(Func<object, Action<float>> prop) {
		props.Add(prop);
		return this;
	}

	static Vector3 lerp(Vector3 a, Vector3 b, float k) { return a + (b - a) * k; }

	public GoTweenConfig position(Vector3 end, bool isRelative = false) {
		return add(o => {
			Transform t = (Transform)o;
			Vector3 s = t.position, e = isRelative ? s + end : end;
			return k => t.position = lerp(s, e, k);
		});
	}

	public GoTweenConfig localPosition(Vector3 end, bool isRelative = false) {
		return add(o => {
			Transform t = (Transform)o;
			Vector3 s = t.localPosition, e = isRelative ? s + end : end;
			return k => t.localPosition = lerp(s, e, k);
		});
	}

	public GoTweenConfig scale(Vector3 end, bool isRelative = false) {
		return add(o => {
			Transform t = (Transform)o;
			Vector3 s = t.localScale, e = isRelative ? s + end : end;
			return k => t.localScale = lerp(s, e, k);
		});
	}

	/// <summary>Turns the shorter way round each axis to the given rotation.</summary>
	public GoTweenConfig localRotation(Quaternion end) {
		return add(o => {
			Transform t = (Transform)o;
			Vector3 s = t.localEulerAngles, e = end.eulerAngles;
			Vector3 d = new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z));
			return k => t.localEulerAngles = s + d * k;
		});
	}

	/// <summary>The local Euler angles as plain numbers (0 to 360 is a full turn).</summary>
	internal GoTweenConfig localEulerAngles(Vector3 end) {
		return add(o => {
			Transform t = (Transform)o;
			Vector3 s = t.localEulerAngles;
			return k => t.localEulerAngles = lerp(s, end, k);
		});
	}

	public GoTweenConfig positionPath(GoSpline path) {
		return add(o => {
			Transform t = (Transform)o;
			return k => t.position = path.getPoint(k);
		});
	}

	public GoTweenConfig floatProp(string name, float end, bool isRelative = false) {
		return member(name, end, isRelative, false);
	}

	public GoTweenConfig intProp(string name, int end, bool isRelative = false) {
		return member(name, end, isRelative, true);
	}

	GoTweenConfig member(string name, float end, bool isRelative, bool asInt) {
		return add(o => {
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo p = o.GetType().GetProperty(name, flags);
			FieldInfo f = p == null ? o.GetType().GetField(name, flags) : null;
			float s = Convert.ToSingle(p != null ? p.GetValue(o, null) : f.GetValue(o));
			float e = isRelative ? s + end : end;
			return k => {
				float v = s + (e - s) * k;
				object value = asInt ? (object)(int)Math.Round(v) : v;
				if (p != null) p.SetValue(o, value, null);
				else f.SetValue(o, value);
			};
		});
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) {
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) {
		onCompleteHandler = onComplete;
		return this;
	}
}

/// <summary>A smooth path through the given points (Catmull-Rom, each segment an equal share of the time).</summary>
public class GoSpline {
	Vector3[] nodes;

	public GoSpline(Vector3[] nodes) { this.nodes = nodes; }

	internal Vector3 getPoint(float t) {
		int n = nodes.Length - 1;
		float f = Mathf.Clamp01(t) * n;
		int i = Mathf.Min((int)f, n - 1);
		float u = f - i;
		Vector3 p0 = nodes[Mathf.Max(i - 1, 0)], p1 = nodes[i], p2 = nodes[i + 1], p3 = nodes[Mathf.Min(i + 2, n)];
		return p1 + ((p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 + p3 - p2 * 3) * (u * u * u)) * 0.5f;
	}
}

public static class Go {
	class Driver : MonoBehaviour {
		internal List<GoTween> tweens = new List<GoTween>();

		void Update() {
			foreach (GoTween t in tweens.ToArray())
				if (tweens.Contains(t)) t.tick(Time.deltaTime);
		}
	}

	static Driver driver;

	public static GoTween to(object target, float duration, GoTweenConfig config) {
		if (driver == null) {
			GameObject go = new GameObject("GoKit");
			UnityEngine.Object.DontDestroyOnLoad(go);
			driver = go.AddComponent<Driver>();
		}
		GoTween tween = new GoTween(target, duration, config);
		driver.tweens.Add(tween);
		return tween;
	}

	internal static void remove(GoTween tween) {
		if (driver != null) driver.tweens.Remove(tween);
	}

	public static void killAllTweensWithTarget(object target) {
		if (driver != null) driver.tweens.RemoveAll(t => ReferenceEquals(t.target, target));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 end) {
		return to(self, duration, new GoTweenConfig().localPosition(end));
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 end, bool isRelative = false) {
		return to(self, duration, new GoTweenConfig().scale(end, isRelative));
	}

	public static GoTween localEularAnglesTo(this Transform self, float duration, Vector3 end) {
		return to(self, duration, new GoTweenConfig().localEulerAngles(end));
	}
}
