// The start: registers the levels, loads the one named on the command line (default Main) and turns
// typed lines into the engine's input, one command a line, until `quit` or the end of input.
// Tests drive the same class in-process through Register and Command.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Host
{
	static bool registered;

	public static void Main(string[] args)
	{
		Register();
		Command("level " + (args.Length > 0 ? args[0] : "Main"));
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			try
			{
				Command(line);
			}
			catch (Exception e)
			{
				// As the engine does with a script's exception: report it and go on.
				Console.WriteLine(e.GetType().Name + ": " + e.Message);
			}
		}
		// The engine destroys the scene when the application ends (OnDestroy saves the game).
		PlayerLoop.Reset();
	}

	/// <summary>Registers the four level builders once (each registers its prefabs as it builds).</summary>
	public static void Register()
	{
		if (registered)
			return;
		registered = true;
		Levels.Register();
	}

	public static void Command(string line)
	{
		string[] a = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return;
		string arg = a.Length > 1 ? a[1] : null;
		GameObject go;
		switch (a[0])
		{
			case "level":
				// Loaded, then its first frame (Start), so the screen is set up.
				Application.LoadLevel(arg);
				PlayerLoop.Frame();
				break;
			case "wait":
				PlayerLoop.Run(Num(arg));
				break;
			case "click":
				if ((go = Find(arg)) != null)
				{
					UICamera.Click(go, a.Length > 2 ? a[2] : "OnClick");
					PlayerLoop.Frame();
				}
				break;
			case "slide":
				string[] v = a[2].Split(' ');
				if ((go = Find(arg)) != null)
				{
					UISlider s = go.GetComponentInChildren<UISlider>();
					s.value = Num(v[0]);
					UISlider.current = s;
					if (v.Length > 1)
						s.SendMessageUpwards(v[1], SendMessageOptions.DontRequireReceiver);
					PlayerLoop.Frame();
				}
				break;
			case "type":
				if ((go = Find(arg)) != null)
					go.GetComponentInChildren<UIInput>().text = a.Length > 2 ? a[2] : "";
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				PlayerLoop.Frame();
				break;
			case "mouse":
				string[] xy = a[2].Split(' ');
				Input.SetMouse(0, arg == "down", new Vector3(Num(xy[0]), Num(xy[1]), 0));
				// The toolkit follows the mouse as its current touch (the steering wheel reads it).
				UICamera.GetTouch(UICamera.currentTouchID).pos = new Vector2(Num(xy[0]), Num(xy[1]));
				PlayerLoop.Frame();
				break;
			case "touch":
				Input.touchCount = (int)Num(arg);
				break;
			case "tilt":
				Vector3 acc = Input.acceleration;
				acc.x = Num(arg);
				Input.acceleration = acc;
				break;
			case "focus":
				PlayerLoop.Focus(arg == "on");
				break;
			case "show":
			case "tree":
				foreach (Transform t in Under(arg))
				{
					if (a[0] == "tree")
						Console.WriteLine(t.GetPath());
					else
						foreach (UILabel l in t.GetComponents<UILabel>())
							if (l.enabled)
								Console.WriteLine(t.GetPath() + ": " + (l.text ?? "").Replace("\n", "\\n"));
				}
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + a[0]);
				break;
		}
	}

	static float Num(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The active object whose path ends with path (whole names: "Help" matches "/A/Help", not
	/// "/A/MyHelp"; a path starting with "/" must match from the root). Of several, the deepest one
	/// wins, and among equally deep ones the last in scene order (roots in creation order, children
	/// in order), which is the newest. None: a line saying so, and null.
	/// </summary>
	static GameObject Find(string path)
	{
		GameObject best = null;
		int depth = -1;
		foreach (Transform t in Under(null))
		{
			string p = t.GetPath();
			int d = p.Split('/').Length;
			if ((p == path || p.EndsWith("/" + path)) && d >= depth)
			{
				best = t.gameObject;
				depth = d;
			}
		}
		if (best == null)
			Console.WriteLine("no active object " + path);
		return best;
	}

	/// <summary>The active objects under path (all with none), parents before children.</summary>
	static List<Transform> Under(string path)
	{
		var list = new List<Transform>();
		if (path == null)
		{
			foreach (GameObject root in GameObject.roots)
				Walk(root.transform, list);
		}
		else
		{
			GameObject go = Find(path);
			if (go != null)
				Walk(go.transform, list);
		}
		return list;
	}

	static void Walk(Transform t, List<Transform> list)
	{
		if (!t.gameObject.activeSelf)
			return;
		list.Add(t);
		for (int i = 0; i < t.childCount; i++)
			Walk(t.GetChild(i), list);
	}
}
