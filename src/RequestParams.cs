/*
 * Builds parameter sets for named server commands. Each subclass fixes cmd in its constructor and
 * stores its arguments as strings. It offers two encodings: ToString as an ampersand-joined query
 * string and ToDictionary as a key-value map. Most subclasses send the base cmd and uuid plus
 * their own fields, while GetServersRequest sends game, platform and version without uuid. Only
 * the query string escapes usernames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;



public class RequestParams
{
	public string cmd;
	/// <summary>
	/// Read from AfApi.UUID when each request is constructed, so a request keeps the value current
	/// at that moment.
	/// </summary>
	public string uuid = AfApi.UUID;
	public string sig;

	/// <summary>
	/// Yields only cmd and uuid; subclasses that add fields call this and pass their own entries to
	/// AddRange on the returned dictionary.
	/// </summary>
	public virtual Dictionary<string, object> ToDictionary()
	{
		return new Dictionary<string, object>
		{
			{"cmd", cmd},
			{"uuid", uuid}
		};
	}
}



public class SetScoreRequest : RequestParams
{
	string Score;

	public SetScoreRequest(int score)
	{
		cmd = "set_score";
		// The number is turned into a string once here, so both encodings send the same text.
		Score = score.ToString();
	}

	public override string ToString()
	{
		// With score 120 this gives cmd=set_score&uuid=<uuid>&score=120.
		return string.Format("cmd={0}&uuid={1}&score={2}", cmd, uuid, Score);
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"score", Score}
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

public class AddScoreRequest : RequestParams
{
	string Score;

	public AddScoreRequest(int score)
	{
		cmd = "add_score";
		Score = score.ToString();
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}&score={2}", cmd, uuid, Score);
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"score", Score}
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

public class GetTopRequest : RequestParams
{
	string Count;

	public GetTopRequest(int count)
	{
		cmd = "get_top";
		Count = count.ToString();
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}&count={2}", cmd, uuid, Count);
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"count", Count}
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

public class GetAroundRequest : RequestParams
{
	string Count;

	public GetAroundRequest(int count)
	{
		cmd = "get_around";
		Count = count.ToString();
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}&count={2}", cmd, uuid, Count);
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"count", Count}
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

/// <summary>
/// Adds no fields and keeps the base ToDictionary, so its map holds only cmd and uuid.
/// </summary>
public class GetScoreRequest : RequestParams
{
	public GetScoreRequest()
	{
		cmd = "get_score";
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}", cmd, uuid);

	}
}

public class SetUsernameRequest : RequestParams
{
	string Username;
	string IsGPS;

	public SetUsernameRequest(string username, bool isGPS)
	{
		cmd = "set_username";
		Username = username;
		// The native flag travels as 1 or 0 rather than true or false.
		IsGPS = isGPS ? "1" : "0";
	}

	public override string ToString()
	{
		// Uri.EscapeDataString percent-encodes the username so spaces, ampersands or equals signs
		// cannot split the query string; ToDictionary keeps it unescaped.
		return string.Format("cmd={0}&uuid={1}&username={2}&native={3}", cmd, uuid, Uri.EscapeDataString(Username), IsGPS);
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"username", Username},
			{"native", IsGPS},
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

/// <summary>
/// Like GetScoreRequest, this relies on the base map of cmd and uuid.
/// </summary>
public class GetStatisticRequest : RequestParams
{
	public GetStatisticRequest()
	{
		cmd = "get_statistic";
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}", cmd, uuid);

	}
}

public class GetServersRequest : RequestParams
{
	string game;
	string os;
	string ver;

	public GetServersRequest(string os, string ver)
	{
		cmd = "get_servers";
		// The game name is fixed; only platform and version vary per call.
		game = "nardi";
		this.os = os;
		this.ver = ver;
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&game={1}&platform={2}&version={3}", cmd, game, os, ver);
	}

	/// <summary>
	/// Builds a fresh map rather than extending the base one, so uuid is absent here just as it is
	/// in ToString.
	/// </summary>
	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"cmd", cmd},
			{"game", game},
			{"platform", os},
			{"version", ver},
		};

		return dict;
	}
}

public class SetStatisticRequest : RequestParams
{
	string Games;
	string Scores;
	string Wins;
	string Mars;
	string Oin;
	string Koks;

	public SetStatisticRequest(int games, int score, int wins, int mars, int oin, int koks)
	{
		cmd = "set_statistic";
		Games = games.ToString();
		Scores = score.ToString();
		Wins = wins.ToString();
		Mars = mars.ToString();
		Oin = oin.ToString();
		Koks = koks.ToString();
	}

	public override string ToString()
	{
		// All six counters are packed into one values field. For 10 games, score 50, 6 wins, 1
		// mars, 2 oin and 0 koks it reads game:10,score:50,win:6,mars:1,oin:2,koks:0.
		return string.Format("cmd={0}&uuid={1}&values=game:{2},score:{3},win:{4},mars:{5},oin:{6},koks:{7}", cmd, uuid, Games, Scores, Wins, Mars, Oin, Koks);
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{ "values", string.Format("game:{0},score:{1},win:{2},mars:{3},oin:{4},koks:{5}", Games, Scores, Wins, Mars, Oin, Koks) },
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

public class BindAuthTypeRequest : RequestParams
{
	string UID;
	string AType;
	string Username;

	public BindAuthTypeRequest(string username, string uid, AuthType atype)
	{
		cmd = "bind";
		UID = uid;
		Username = username;
		// The AuthType is sent as its underlying integer, not its name.
		AType = ((int)atype).ToString();
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}&acc_type={2}&acc_id={3}&username={4}", cmd, uuid, AType, UID, Uri.EscapeDataString(Username));
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"acc_type", AType},
			{"acc_id", UID},
			{"username", Username}
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}

public class UnbindAuthTypeRequest : RequestParams
{
	string UID;
	string AType;
	string Username;

	/// <summary>
	/// Carries the same three fields as BindAuthTypeRequest, differing only in cmd.
	/// </summary>
	public UnbindAuthTypeRequest(string username, string uid, AuthType atype)
	{
		cmd = "unbind";
		UID = uid;
		Username = username;
		AType = ((int)atype).ToString();
	}

	public override string ToString()
	{
		return string.Format("cmd={0}&uuid={1}&acc_type={2}&acc_id={3}&username={4}", cmd, uuid, AType, UID, Uri.EscapeDataString(Username));
	}

	public override Dictionary<string, object> ToDictionary()
	{
		var dict = new Dictionary<string, object>
		{
			{"acc_type", AType},
			{"acc_id", UID},
			{"username", Username}
		};

		var baseDict = base.ToDictionary();
		baseDict.AddRange(dict);

		return baseDict;
	}
}
