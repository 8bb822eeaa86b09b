/*
 * Draws a strip of four buttons along the bottom of the screen while isOn is set. Each button
 * calls the VkApi or MessageHandler found on the same GameObject, so the sign-in flow can be
 * driven by hand.
 */
using UnityEngine;
using com.calroRix.VkUnityPlugin;

namespace com.calroRix.VkUnityPlugin
{
	/// <summary>
	/// Test strip that feeds fake sign-in dialog events into MessageHandler and VkApi, without a
	/// real dialog.
	/// </summary>
	public class Emulator : MonoBehaviour
	{
		private VkApi vkapi;
		private MessageHandler messageHandler;
		private string error =  "https://oauth.vk.com/blank.html#error=access_denied&error_reason=user_denied&error_description=User%20denied%20your%20request";
		
		public bool isOn = true;
		/// <summary>
		/// Passed unchanged to GotTokenMessage by the TokenRecieved button.
		/// </summary>
		public string t = "https://oauth.vk.com/blank.html#access_token=YOUR_ACCESS_TOKEN&expires_in=86400&user_id=YOUR_USER_ID";
		private Vector2 scrollPosition = Vector2.zero;
		private Rect sv = new Rect(0, 0, 0, 0);
		private Rect sarea = new Rect(0, 0, 0, 0);
		
		// Use this for initialization
		void Awake ()
		{
			// Both components must be on this GameObject. If either is missing, GetComponent
			// returns null and pressing the matching button throws.
			vkapi = GetComponent<VkApi> ();
			messageHandler = GetComponent<MessageHandler>();		
		}
		
		void OnGUI ()
		{
			if (isOn) {
			
				// The view is screen-wide, 50 px high, and sits 60 px above the bottom. Its 800 px
				// content holds four 200 px buttons, so screens narrower than 800 px scroll
				// sideways.
				sv.y = Screen.height - 60;		
				sv.width = Screen.width;
				sv.height = 50;
				sarea.height = 30;
				sarea.width = 800;
		
		
				scrollPosition = GUI.BeginScrollView (sv, 
		                    scrollPosition, 
		                    sarea);
		
				if (GUI.Button (new Rect (0, 0, 200, 30), "Emulate Dialog Oneped")) {
					dialogOpened ();
				}
				if (GUI.Button (new Rect (200, 0, 200, 30), "Emulate Dialog Closed")) {
					dialogClosed ();
				}
				if (GUI.Button (new Rect (400, 0, 200, 30), "TokenRecieved")) {
					gotToken ();
				}
				if (GUI.Button (new Rect (600, 0, 200, 30), "AuthErrorRecieved")) {
					gotError ();
				}
				GUI.EndScrollView (); 
			}
			
		}
		
		void dialogOpened ()
		{
			vkapi.openDialogForlogin ();
		}
		
		void dialogClosed ()
		{
			messageHandler.DilogClosed("closed");  
		}
		
		void gotToken ()
		{
			messageHandler.GotTokenMessage(t);
			
		}
		void gotError ()
		{
			messageHandler.GotErrorMessage(error);
		}
	}	
}
