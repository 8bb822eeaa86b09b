using UnityEngine;
using System.Collections;
using System;

namespace com.calroRix.VkUnityPlugin
{
	public class Downloader : MonoBehaviour
	{
		//event "DownloadFinished" and its public 
		//accessesor to add our suscribers 
		public event EventHandler<DownloaderArgs> DownloadFinished;
				
		//here event gets invoke, 
		//external classes can not fire this event 
		protected virtual void onDownloadFinished (DownloaderArgs e)
		{
			//if can't suscriber to event just return  
			if (DownloadFinished == null)
				return;
			
			//Here callbacks gets invoked
			DownloadFinished (this, e);		
		}
		
		//public accesor for coroutine
		public void download (string url, string reqcode)
		{
			// Runs on this MonoBehaviour, so disabling or destroying it stops the download.
			StartCoroutine (_download (url, reqcode));
		}
		
		//coroutien where all the magic going on
		IEnumerator _download (string url, string reqcode)
		{
			//create a new WWW request with Escaping URi
			WWW www = new WWW (System.Uri.EscapeUriString (url));
			//waiting for response
			yield return www;
			//fire an event response recieved	
			DownloaderArgs da = new DownloaderArgs ();
			da.reqcode = reqcode;
			da.www = www;		
			onDownloadFinished (da);						
		}
	}
}
