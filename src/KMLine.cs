/// <summary>
/// The kilometre line across the road (item 11). Global.SetGameLevel raises CreateKMLine on a new
/// level, Scene then lays a line on the next segment it fills, and making the line uses the flag up.
/// </summary>
public class KMLine : Item
{
	public static bool CreateKMLine = false;

	public override void Init() {
		base.Init();
		CreateKMLine = false;
	}
}
