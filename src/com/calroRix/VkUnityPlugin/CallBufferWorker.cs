/*
 * Replays buffered VK calls. Each stored request has its user id and access token rewritten from
 * VkApi.currentToken, and is then sent through its own VkApi.Call coroutine hosted on this
 * component. The rewrite happens at replay time, so calls queued earlier go out with the current
 * token.
 */
using System.Collections.Generic;
using UnityEngine;
using com.calroRix.VkUnityPlugin;
namespace com.calroRix.VkUnityPlugin
{
	public class CallBufferWorker : MonoBehaviour
	{
		
		public void callbufferProcess (List<BufferedCall> buffer, VkApi vkapi)
		{
			foreach (var call in buffer) {
				Debug.Log ("123 inside callbuffer");
				Debug.Log ("123 " + call.request.Split (new char[]{'?'}) [0]);
				Debug.Log ("123 " + call.methodn);
				string request = requestTokenAndUserIdChanger (call.request, vkapi);
				StartCoroutine (vkapi.Call (request, call.methodn));
			}
			
			// Runs after every call has been started.
			vkapi.callbuffer.Clear ();
		}
		
		private string requestTokenAndUserIdChanger(string req, VkApi _vkapi)
		{
			// The request must contain '?' and each parameter must contain '=', because the code
			// indexes element 1 of both splits.
			string[] splittedReq = req.Split(new char[]{'?'});
			string[] paramsReq = splittedReq[1].Split(new char[]{'&'});
			// When "=&" appears anywhere, only the first parameter's value is replaced with the
			// user id. For example, ?user_id=&v=5.23&access_token=old becomes
			// ?user_id=ID&v=5.23&access_token=TOKEN&, which keeps a trailing '&'.
			bool userIdFound = req.Contains("=&");
			
			string formedRequest = splittedReq[0]+"?";
			foreach (var str in paramsReq) 
			{
				string[] paramVal = str.Split(new char[]{'='});
				if(userIdFound)
				{
					paramVal[1] = VkApi.currentToken.user_id;
					userIdFound = false;
				}
				if (paramVal[0] == "access_token") 
				{
					paramVal[1] = VkApi.currentToken.access_token;
				}
				formedRequest += paramVal[0]+"="+paramVal[1]+"&";
			}
			Debug.Log(splittedReq[0]);
			return formedRequest;
		}
		
	}
}
