/*
 * Holds process-wide state in public static fields that other code reads and writes directly.
 * GetUserData turns a login provider's JSON profile into fields on a NardiController, choosing a
 * data model per AuthType. The texture helpers save and load JPG images under
 * Application.persistentDataPath with a shared naming rule. FastMove is loaded from PlayerPrefs
 * the first time the class is touched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using ru.evrevex.nardi;



public static class StaticHelpers
{
	public static string NetworkProtocol;
	public static string OpponentName;
	public static string MyName;
	public static string OppHash;
	public static string MyHash;
	public static string GameChatRoom;
	public static bool FDRolled = false;
	public static float BTDiscoveryTimeout = 120f;
	public static Dictionary<int, string> OutCommands = new Dictionary<int, string>(); 
	public static Sprite MyAvatar = null;
	public static Sprite OppAvatar = null;
	public static Sprite DefaultAvatar = null;
	public static bool WasDCAtStart;
	public static bool Got33fromOpp;
	public static string Last13Delivered = string.Empty;
	public static float TimeoutBetweenConnectAttemp = 2;
	public static bool NetworkIsConnected;
	public static int chatMsgId = 0;
	public static readonly int NameMaxLength = 20;
	public static bool ChatIsShow = false;
	public static bool IsPrivateGame = false;
	public static bool FastMove = false;
	public static DateTime OnlineStartTime;
	public static UserData User = new UserData();
	private static bool isSdkLowerHC;
	private static UnityEngine.AndroidJavaObject unityPlayerActivity;
	private static UnityEngine.AndroidJavaObject clipboard;
	/// <summary>
	/// 100 is only the initial capacity; a List grows past it when more items are added.
	/// </summary>
	public static List<string> ChatHistory = new List<string>(100);
	public static bool IsBT = false;

	static StaticHelpers()
	{
		// The PlayerPrefs key rnd enables FastMove only when it holds 1; any other stored value,
		// or none, leaves FastMove false.
		FastMove = PlayerPrefs.GetInt("rnd", 0) == 1;
	}

	/// <summary>
	/// Puts the text on the system clipboard.
	/// </summary>
	public static void CopyClipboard(string text)
    {
		GUIUtility.systemCopyBuffer = text;
    }

	/// <summary>
	/// Fills the controller from one provider's profile JSON. An AuthType not listed, or JSON that
	/// deserializes to null, leaves the controller unchanged. DefaultValueHandling.Populate lets
	/// properties missing from the JSON take their declared default values.
	/// </summary>
	public static void GetUserData(NardiController controller, AuthType authType, string json) {
		switch (authType) {
		case AuthType.VK:
			var vkData = JsonConvert.DeserializeObject<VKDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate});
			if (vkData != null) {
				controller.UserId = vkData.id.ToString();
				controller.UserFirstName = vkData.first_name;
				controller.UserLastName = vkData.last_name;
				controller.UserName = vkData.first_name + " " + vkData.last_name;
				controller.UserAvatarUrl = vkData.photo_200;
				controller.UserInterests = vkData.interests;
				// Occupation is optional, so its fields are set only when present; otherwise
				// earlier values on the controller stay.
				if (vkData.occupation != null) {
					controller.UserOccupationName = vkData.occupation.name;
					controller.UserOccupationType = vkData.occupation.type;
				}
				// Numeric sex codes: 1 maps to Female, 2 to Male, anything else to Unknown.
				switch (vkData.sex) {
				case 1: 
					controller.UserGender = UserData.GenderEnum.Female;
					break;
				case 2: 
					controller.UserGender = UserData.GenderEnum.Male;
					break;
				default: 
					controller.UserGender = UserData.GenderEnum.Unknown;
					break;
				}
				DateTime dt;
				// A failed parse sets dt to DateTime.MinValue, which the next check rejects, so
				// birthday and age are written only for a date in this exact format.
				DateTime.TryParseExact(vkData.bdate, "d.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
				if (dt > DateTime.MinValue) {
					DateTime today = DateTime.Today;
					// The year difference is reduced by one while this year's birthday is still
					// ahead. For a December birthday checked in June with a year difference of 24,
					// dt is later than today moved back 24 years, so the age becomes 23.
					int age = today.Year - dt.Year;
					if (dt > today.AddYears(-age)) {
						age--;
					}
					controller.UserBirthday = dt;
					controller.UserAge = age;
				}
			}
			break;
		case AuthType.FB:
			var fbData = JsonConvert.DeserializeObject<FBDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate});
			if (fbData != null) {
				controller.UserId = fbData.id;
				controller.UserFirstName = fbData.first_name;
				controller.UserLastName = fbData.last_name;
				controller.UserName = fbData.first_name + " " + fbData.last_name;
				// Guards both nesting levels, so a missing picture or data object yields an empty
				// URL instead of an exception.
				controller.UserAvatarUrl = fbData.picture != null ? (fbData.picture.data != null ? fbData.picture.data.url : string.Empty) : string.Empty;
				controller.UserEMail = fbData.email;
				switch (fbData.gender) {
				case "female": 
					controller.UserGender = UserData.GenderEnum.Female;
					break;
				case "male": 
					controller.UserGender = UserData.GenderEnum.Male;
					break;
				default: 
					controller.UserGender = UserData.GenderEnum.Unknown;
					break;
				}
			}
			break;
		case AuthType.GPGS:
			var gpData = JsonConvert.DeserializeObject<GPDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate});
			if (gpData != null) {
				controller.UserId = gpData.id;
				// Prefers the structured name and otherwise falls back to displayName, leaving
				// first and last names unset.
				if (gpData.name != null) {
					controller.UserFirstName = gpData.name.givenName;
					controller.UserLastName = gpData.name.familyName;
					controller.UserName = gpData.name.givenName + " " + gpData.name.familyName;
				} else {
					controller.UserName = gpData.displayName;
				}
				controller.UserAvatarUrl = gpData.image != null ? gpData.image.url : string.Empty;
				controller.UserInterests = gpData.occupation ?? string.Empty;
				if (gpData.organizations != null) {
					// Single throws unless exactly one organization is marked primary, and the
					// exception propagates to the caller.
					var primaryOrganization = gpData.organizations.Single(g => g.primary);
					controller.UserOccupationName = primaryOrganization.name;
					controller.UserOccupationType = primaryOrganization.type;
				}
				switch (gpData.gender) {
				case "female": 
					controller.UserGender = UserData.GenderEnum.Female;
					break;
				case "male": 
					controller.UserGender = UserData.GenderEnum.Male;
					break;
				default: 
					controller.UserGender = UserData.GenderEnum.Unknown;
					break;
				}
				DateTime dt;
				// Uses the same age rule as the VK branch, but the profile date comes year first.
				DateTime.TryParseExact(gpData.birthday, "yyyy-MM-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
				if (dt > DateTime.MinValue) {
					DateTime today = DateTime.Today;
					int age = today.Year - dt.Year;
					if (dt > today.AddYears(-age)) {
						age--;
					}
					controller.UserBirthday = dt;
					controller.UserAge = age;
					
					Debug.Log("Age: "+age);
				}
			}
			break;
		case AuthType.GC:
			var gcData = JsonConvert.DeserializeObject<GCDataModel>(json, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate});
			if (gcData != null) {
				controller.UserId = gcData.id;
				controller.UserName = gcData.name;
			}
			break;
		}
	}

	/// <summary>
	/// Extension method returning the final element; an empty array throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static T Last<T>(this T[] array)
	{
		return array [array.Length - 1];
	}

	public static void SaveTextureToFile(Texture2D texture, string filename)
	{
		try
		{
			// A .jpg suffix is appended unless already present, the same rule the loaders use, so
			// a saved name loads with or without the suffix.
			File.WriteAllBytes(Application.persistentDataPath +"/" + (filename.EndsWith(".jpg") ? filename : filename + ".jpg"), texture.EncodeToJPG());
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	public static Sprite LoadTextureFromFile(string filename, Sprite defaultAvatar)
	{
		Sprite result = defaultAvatar;
		try
		{
			byte[] data = File.ReadAllBytes(Application.persistentDataPath+"/" + (filename.EndsWith(".jpg") ? filename : filename + ".jpg"));
			// The 50 by 50 size is a placeholder; LoadImage resizes the texture to the decoded
			// image.
			Texture2D texture = new Texture2D(50, 50);
			texture.filterMode = UnityEngine.FilterMode.Bilinear;
			texture.LoadImage(data);
			texture.filterMode = UnityEngine.FilterMode.Bilinear;
			result = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));

		}
		catch (Exception ex)
		{
			// Any read or create failure returns the supplied fallback sprite.
			result = defaultAvatar;
			Debug.LogException(ex);
		}
		return result;

	}
	/// <summary>
	/// Unlike LoadTextureFromFile, this makes no sprite and returns null instead of a fallback when
	/// reading fails.
	/// </summary>
	public static Texture2D TryLoadTextureFromFile(string filename)
	{
		Texture2D result = null;
		try
		{
			byte[] data = File.ReadAllBytes(Application.persistentDataPath + "/" + (filename.EndsWith(".jpg") ? filename : filename + ".jpg"));
			result = new Texture2D(50, 50);
			result.LoadImage(data);
		}
		catch (Exception ex)
		{
			result = null;
			Debug.LogException(ex);
		}
		return result;
	}
}
