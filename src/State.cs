/// <summary>
/// Four states, numbered 0 to 3 in the order listed.
/// </summary>
public enum State
{
	Idle,
	Connecting,
	Searching,
	Playing
}
