/// <summary>
/// Values of Game.state: GS_None until the daily goals dialog starts play, GS_Play during the race,
/// DIE once the round is over.
/// </summary>
public sealed class GameState
{
	public const int GS_None = 0;
	public const int GS_Play = 2;
	public const int DIE = 3;
}
