using UnityEngine;
using System;

namespace com.calroRix.VkUnityPlugin
{
	/// <summary>
	/// VK response args. Annonce stuff for our waiting suscribers
	/// </summary>
	public class VkResponseArgs : EventArgs
	{
		/// <summary>
		/// The request as sent and the raw response text. wwwerror is kept separately.
		/// </summary>
		public string request;
		public string response;
		public VkApiMethods method;
		public string wwwerror;
	}
	
	public class VKAuthStateArgs : EventArgs
	{
		public AuthState astate;
	}

	public class DownloaderArgs : EventArgs
	{
		/// <summary>
		/// Subscribers read the text, texture or error straight from this WWW object.
		/// </summary>
		public WWW www;
		public string reqcode;
	}

	public class DialogStateArgs : EventArgs
	{
		public bool isDialogOpened;
	}
	

}
