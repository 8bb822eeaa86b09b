// Stand-in for the VK plugin's VkApi component (com.calroRix.VkUnityPlugin) and the small types
// around it. VK sign-in is not rebuilt: no token is ever valid, the login dialog ends in an auth
// error, and API calls answer with an error saying VK is not available here.
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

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
			return false;
		}

		/// <summary>
		/// The dialog opens, and on the next frame answers with an auth error and closes.
		/// </summary>
		public void openDialogForlogin ()
		{
			StartCoroutine (loginDialog ());
		}

		IEnumerator loginDialog ()
		{
			onDialogState (true);
			yield return null;
			onAuthState (new AuthState { autherrorHappened = true });
			onDialogState (false);
		}

		public IEnumerator Call (string url, VkApiMethods method)
		{
			yield return null;
			VkResponseRecieved?.Invoke (this, new VkResponseArgs {
				request = url,
				method = method,
				wwwerror = "VK API " + url.Split ('?') [0] + " is not available here"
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
