using UnityEngine;
using LitJson;
using com.calroRix.VkUnityPlugin;

/// <summary>
/// this is test script, for testing the plugin
/// </summary>
public class Tester : MonoBehaviour
{
	public VkApi vkapi;
	public GUIText gt;
	public UsersGetResponseContainer urc;
	public MeshRenderer mr;
	public Downloader downl;

	/// <summary>
	/// The handlers are attached once, at start.
	/// </summary>
	void Start ()
	{

		vkapi.VkAuthStateChanged += HandleVkAuthStateChanged;
		vkapi.VkResponseRecieved += HandleVkResponseRecieved;
		downl.DownloadFinished += delegate(object s, DownloaderArgs e) {
			if (string.IsNullOrEmpty (e.www.error) && e.reqcode == "01") {
				mr.GetComponent <Renderer> ().material.mainTexture = e.www.texture;
			}
		};
	}

	void HandleVkAuthStateChanged (object sender, VKAuthStateArgs data)
	{
		gt.text = data.astate.tokenRecieved.ToString ();
	}

	void OnGUI ()
	{
		if (GUI.Button (new Rect (10, 70, 200, 30), "Open Auth Dialog")) {
			vkapi.openDialogForlogin ();
		}
		//lets check the call to users.get
		if (GUI.Button (new Rect (10, 120, 200, 30), "Call UserGet")) {
			// Asks for photo_50 and city, the fields that Users and City hold.
			string req = "https://api.vk.com/method/users.get?user_id=" + VkApi.currentToken.user_id +
                "&v=5.23&fields=photo_50,city&access_token=" + VkApi.currentToken.access_token;
			StartCoroutine (vkapi.Call (req, VkApiMethods.users_get));
		}
	}

	void HandleVkResponseRecieved (object sender, VkResponseArgs data)
	{
		Debug.Log ("123 foo2 has been called");
		// Every response is parsed twice: once as an error, once as the typed result.
		if (!doesResponseContainError (data.response) && data.method == VkApiMethods.users_get) {
			urc = JsonMapper.ToObject<UsersGetResponseContainer> (data.response);
			//show the info
			gt.text = "<b>First Name:</b> " + urc.response [0].first_name + "\n<b>LastName:</b> " + urc.response [0].last_name +
			"\n<b>City:</b> " + urc.response [0].city.title;
			// The "01" code marks the photo request. The handler set at start ignores any other
			// downloads.
			downl.download (urc.response [0].photo_50, "01");
		}
	}

	bool doesResponseContainError(string resp)
	{
		ErrorContainer ec = JsonMapper.ToObject<ErrorContainer> (resp);
		// An error object with an empty code counts as no error.
		if (ec.error != null)
			if (!string.IsNullOrEmpty (ec.error.error_code))
				return true;
		return  false;
	}
}
