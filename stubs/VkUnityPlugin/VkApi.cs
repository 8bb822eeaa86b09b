// Stand-in for the VK plugin's VkApi component (com.calroRix.VkUnityPlugin) and the small types
// around it. VK sign-in is not rebuilt: the login dialog gives a token to the player named by
// NARDI_SOCIAL_USER (SignIn.SocialUser) and users.get answers that player's profile; with the
// setting empty the dialog ends in an auth error and API calls answer with VK's error object.
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SignIn;

namespace com.calroRix.VkUnityPlugin
{
	public enum VkApiMethods
	{
		users_get,
		wall_post
	}

	public class VkToken
	{
		public string access_token;
		public string user_id;
	}

	public class AuthState
	{
		public bool autherrorHappened;
		public bool tokenRecieved;
	}

	public class BufferedCall
	{
		public string request;
		public VkApiMethods methodn;
	}

	public class VkApi : MonoBehaviour
	{
		public static VkToken currentToken = new VkToken ();
		public List<BufferedCall> callbuffer = new List<BufferedCall> ();

		public event EventHandler<VKAuthStateArgs> VkAuthStateChanged;
		public event EventHandler<VkResponseArgs> VkResponseRecieved;
		public event EventHandler<DialogStateArgs> VkDialogStateChanged;

		public bool isValidToken ()
		{
			return !string.IsNullOrEmpty (currentToken.access_token);
		}

		/// <summary>
		/// The dialog opens, and on the next frame answers with a token (or an auth error) and closes.
		/// </summary>
		public void openDialogForlogin ()
		{
			StartCoroutine (loginDialog ());
		}

		IEnumerator loginDialog ()
		{
			onDialogState (true);
			yield return null;
			if (SocialUser.Name.Length > 0) {
				currentToken = new VkToken { access_token = "token" + SocialUser.Id, user_id = SocialUser.Id.ToString () };
				onAuthState (new AuthState { tokenRecieved = true });
			} else
				onAuthState (new AuthState { autherrorHappened = true });
			onDialogState (false);
		}

		/// <summary>
		/// users.get with the current token answers the signed-in player's profile; anything else
		/// answers VK's error object.
		/// </summary>
		public IEnumerator Call (string url, VkApiMethods method)
		{
			yield return null;
			string[] parts = url.Split ('?');
			var query = new Dictionary<string, string> ();
			foreach (string pair in parts [1].Split ('&')) {
				string[] kv = pair.Split ('=');
				query [kv [0]] = kv.Length > 1 ? kv [1] : string.Empty;
			}
			object answer = new { error = new { error_code = "5", error_msg = "User authorization failed" } };
			if (parts [0].EndsWith ("users.get") && SocialUser.Name.Length > 0 && isValidToken ()
			    && query ["access_token"] == currentToken.access_token && query ["user_id"] == SocialUser.Id.ToString ())
				answer = new { response = new[] { new {
					id = SocialUser.Id,
					first_name = SocialUser.FirstName,
					last_name = SocialUser.LastName,
					photo_200 = SocialUser.PictureUrl
				} } };
			VkResponseRecieved?.Invoke (this, new VkResponseArgs {
				request = url,
				method = method,
				response = Newtonsoft.Json.JsonConvert.SerializeObject (answer)
			});
		}

		internal void onAuthState (AuthState state)
		{
			VkAuthStateChanged?.Invoke (this, new VKAuthStateArgs { astate = state });
		}

		internal void onDialogState (bool opened)
		{
			VkDialogStateChanged?.Invoke (this, new DialogStateArgs { isDialogOpened = opened });
		}
	}
}
