/*
 * Wraps the Facebook Unity SDK: it starts the SDK in Awake, logs the user in with read permissions
 * and fetches profile fields through the Graph API. Results reach listeners only through the
 * FbAuthStateChanged event, as pipe-separated strings such as "auth|ok", "auth|fail" or
 * "get_user_data|ok|" followed by the raw response, so listeners split the string on the pipe.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;

public class FbApi : MonoBehaviour {

	public delegate void FbAuthEventHandler(object sender,string e);
	public event FbAuthEventHandler FbAuthStateChanged;

	/// <summary>
	/// Set when a login is asked for before the SDK is ready, so InitCallback goes straight on to
	/// the login dialog once initialization ends; LoginCallback clears it.
	/// </summary>
	private bool userLogin;

	private void Awake(){
		if(!FB.IsInitialized)
			FB.Init(InitCallback,OnHideUnity);
		else
			FB.ActivateApp();
	}
	
	void Start () {
	
	}

	void Update () {
	
	}

	public void openDialogForlogin(){
		userLogin = true;
		if(!FB.IsInitialized)
			FB.Init(InitCallback,OnHideUnity);
		else
			FB.LogInWithReadPermissions(new List<string>(){"public_profile", "email", "user_friends"},LoginCallback);
	}

	public void loginOnFb(){
		// Raises "auth|ok" only when a session already exists; with no session nothing is raised.
		if(FB.IsLoggedIn){
			Debug.Log("IS LOGGED IN");
			FbAuthStateChanged(this,"auth|ok");
		}
	}

	private void Feed(){

	}

	public void Share(){

		if(!FB.IsInitialized)
			FB.Init(SetShare,OnHideUnity);
		else
			Feed();
	}

	#region facebook finctions

	private void InitCallback(){
		
		if(FB.IsInitialized){
			FB.ActivateApp();
			if(userLogin)
				FB.LogInWithReadPermissions(new List<string>(){"public_profile", "email", "user_friends"},LoginCallback);
		}
		else
		{
			Debug.LogError("Failed to Initialize the Facebook SDK");
		}
	}

	private void SetShare(){
		if(FB.IsLoggedIn)
			Feed();
	}

	private void OnHideUnity(bool isGameShown){
		Debug.Log("ON HIDE UNITY");
	}
	
	private void LoginCallback(ILoginResult result){
		userLogin = false;
		Debug.Log("LOGIN CALLBACK");
		if(FB.IsLoggedIn){
			Debug.Log("Loggin OK");
			FbAuthStateChanged(this,"auth|ok");
		}
		else
		{
			Debug.Log("Loggin FAIL");
			FbAuthStateChanged(this,"auth|fail");
		}
	}

	public void GetUserData(){
		FB.API("/me?fields=id,first_name,last_name,picture,birthday,email,gender,relationship_status,work,education",HttpMethod.GET,GetUserDataCallback);
	}

	private void GetUserDataCallback(IGraphResult result){
		if(result.Error != null){
			Debug.LogError(result.Error);
			FbAuthStateChanged(this,"get_user_data|error");
			return;
		}
		FbAuthStateChanged(this,"get_user_data|ok|" + result.RawResult);
	}


	#endregion
}
