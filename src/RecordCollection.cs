using System.Collections.Generic;

/// <summary>
/// One leaderboard row: place, player id, score, name and avatar URL.
/// </summary>
public class RecordModel
{
	public int Place { get; private set; }
	public int Id { get; private set; }
	public int Score { get; private set; }
	public string UserName { get; private set; }
	public string Avatar { get; private set; }

	public RecordModel (int place, int id, int score, string userName, string avatar)
	{
		Place = place;
		Id = id;
		Score = score;
		UserName = userName;
		Avatar = avatar;
	}
}

/// <summary>
/// A row of the top (winners) table; its place is 0-based.
/// </summary>
public class WinnerRecordModel : RecordModel
{
	public WinnerRecordModel (int place, int id, int score, string userName, string avatar) : base(place, id, score, userName, avatar)
	{
	}
}

/// <summary>
/// A row of the table around the player.
/// </summary>
public class OtherRecordModel : RecordModel
{
	public OtherRecordModel (int place, int id, int score, string userName, string avatar) : base(place, id, score, userName, avatar)
	{
	}
}

public class RecordCollection : List<RecordModel>
{
	public bool ContainsByPlace (int place)
	{
		return Exists(r => r.Place == place);
	}

	public void RemoveAll ()
	{
		Clear ();
	}
}
