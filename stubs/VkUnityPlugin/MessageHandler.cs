// Stand-in for the VK plugin's message handler component, the receiver of what the VK login dialog
// reports: the redirect URL with the token or the error in its fragment, or that it closed.
using UnityEngine;
using System;
using System.Collections.Generic;

namespace com.calroRix.VkUnityPlugin
{
	public class MessageHandler : MonoBehaviour
	{
		public void DilogClosed (string message)
		{
			GetComponent<VkApi> ().onDialogState (false);
		}

		/// <summary>
		/// message is the redirect URL, e.g. "...#access_token=T&amp;expires_in=86400&amp;user_id=U".
		/// </summary>
		public void GotTokenMessage (string message)
		{
			Dictionary<string, string> f = fragment (message);
			VkApi.currentToken = new VkToken { access_token = f ["access_token"], user_id = f ["user_id"] };
			GetComponent<VkApi> ().onAuthState (new AuthState { tokenRecieved = true });
		}

		public void GotErrorMessage (string message)
		{
			Debug.Log ("VK sign-in error: " + fragment (message) ["error"]);
			GetComponent<VkApi> ().onAuthState (new AuthState { autherrorHappened = true });
		}

		static Dictionary<string, string> fragment (string url)
		{
			var values = new Dictionary<string, string> ();
			foreach (string pair in url.Substring (url.IndexOf ('#') + 1).Split ('&')) {
				string[] kv = pair.Split ('=');
				values [kv [0]] = Uri.UnescapeDataString (kv [1]);
			}
			return values;
		}
	}
}
