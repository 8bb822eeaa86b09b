/// <summary>
/// Sign-in providers; NONE is an alias holding the same value as Unknown.
/// </summary>
public enum AuthType
{
	Unknown,
	GPGS,
	VK,
	FB,
	GC,
	TW,
	WP8,
	Mail,
	NONE = Unknown
}
