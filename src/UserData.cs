using System;

/// <summary>
/// Profile of the signed-in player. Id starts empty rather than null.
/// </summary>
public class UserData
{
	public enum GenderEnum
	{
		Unknown,
		Female,
		Male
	}

	public string UserName { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string Id { get; set; } = string.Empty;
	public string EMail { get; set; }
	public AuthType AuthType { get; set; }
	public string AvatarUrl { get; set; }
	public string Interests { get; set; }
	public string OccupationType { get; set; }
	public string OccupationName { get; set; }
	public DateTime Birthdate { get; set; }
	public GenderEnum Gender { get; set; }
	public int Age { get; set; }
}
