/// <summary>
/// Doubling states: None, a ReqDouble request, and the ResponseDouble or ResponseBeaver replies.
/// </summary>
public enum DoubleState
{
	None,
	ReqDouble,
	ResponseDouble,
	ResponseBeaver
}
