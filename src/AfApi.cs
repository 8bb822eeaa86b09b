using System;
using UnityEngine;

public static class AfApi
{
	/// <summary>
	/// Stable id of this install, kept in PlayerPrefs "uuid"; a new one is made when it is missing.
	/// </summary>
	public static string UUID
	{
		get
		{
			string uuid = PlayerPrefs.GetString("uuid", string.Empty);
			if (uuid.Length == 0)
			{
				uuid = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("uuid", uuid);
				PlayerPrefs.Save();
			}
			return uuid;
		}
	}
}
