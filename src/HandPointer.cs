/*
 * Shows a tutorial pointer with a help text at the matching entry of the static Positions table,
 * which GameUI fills for the speed-up, brake and missile hints. The id is clamped to the text
 * table, and the pointer keeps its own z.
 */
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Utils;
using IceEngine.Timer;

public class HandPointer : BaseUI {
	public void Show(int id, bool isLocal = true) {
		id = id < 0 ? 0 : (id >= HELP_CONTENTS.Length ? HELP_CONTENTS.Length - 1 : id);
		Transform trans = transform;
		if(content == null) {
	    	content = trans.Find("Str").GetComponent<UILabel>();
		}
		content.text = HELP_CONTENTS[id];
		
		// Entries that were never filled stay at the zero vector.
		Vector3 p = Positions[id];
		if(isLocal) {
			p.z = trans.localPosition.z;
			trans.localPosition = p;
		} else {
			p.z = trans.position.z;
			trans.position = p;
		}
		
		Show();
		enabled = true;
	}
	
	/// <summary>
	/// Hiding removes the pointer instead of only hiding it.
	/// </summary>
	public override void Hide() {
		_RemoveSelf();
	}

	UILabel content;

	private const string HELP_SPEEDUP = "Touch to make the\n speed up.";
	private const string HELP_MISSILE = "Touch to launch\n a missile.";
	private const string HELP_BRAKE = "Touch to make the\n speed down.";
	private const string HELP_OPEN_ACHIEVEMENT = "See all the achievements\n you can be got.";
	private const string HELP_GET_ACHIEVEMENT = "Touch to get the\n achievement rewards.";
	private const string HELP_UPGRADE = "You can make your\n car more powerfull\n in here.";
	private const string HELP_UPGRADE_LIFE = "Upgrade the\n car's life.";
	private const string HELP_UPGRADE_CONFIRM = "Touch to confirm\n upgrade the car.";
	
	/// <summary>
	/// An id picks both its text from this table and its spot in Positions, so the order of these
	/// entries fixes the ids.
	/// </summary>
	private static readonly string[] HELP_CONTENTS = {
		HELP_OPEN_ACHIEVEMENT,
		HELP_GET_ACHIEVEMENT,
		HELP_SPEEDUP,
		HELP_BRAKE,
		HELP_MISSILE,
		HELP_UPGRADE,
		HELP_UPGRADE_LIFE,
		HELP_UPGRADE_CONFIRM
	};
				
	public static Vector3[] Positions = new Vector3[HELP_CONTENTS.Length];
}
