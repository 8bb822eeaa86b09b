/// <summary>
/// Multiplayer values shared between states.
/// </summary>
public static class MPVariables
{
	public static bool IsSwitchServer;
	public static float TimeoutTurnInterval = 40.0f;
}
