using UnityEngine;

//let's define some structure inside which we can store the request later
//service object with nested array
[System.Serializable]
public class UsersGetResponseContainer
{
	/// <summary>
	/// LitJson fills fields by name, so the field names must match the JSON keys, with an array
	/// under "response".
	/// </summary>
	public Users[] response;
}
[System.Serializable]
public class Users
{
	public string id;
	public string first_name;
	public string last_name;
	public City city;
	public string photo_50;
}
[System.Serializable]
public class City
{
	public string id;
	public string title;
}
[System.Serializable]
public class ErrorContainer
{
	public Error error;
}
[System.Serializable]
public class Error
{
	public string error_code;
	public string error_msg;
}

public class ApiResponces : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
