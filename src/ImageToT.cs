using UnityEngine;
using System.Collections;

/// <summary>
/// Reloads the texture from url over and over, starting the next download as soon as one finishes.
/// </summary>
public class ImageToT : MonoBehaviour
{
	private bool loading = false;
	public string url = "http://images.example:8080/out.jpg";
	
	private IEnumerator Start()
	{
		WWW www = new WWW(url);
	    yield return www;
		GetComponent<Renderer>().material.mainTexture = www.texture;
		www.Dispose();
	}
	
	/// <summary>
	/// The loading flag stays true while a download runs, so Update starts one coroutine at a time.
	/// </summary>
	private IEnumerator ReloadTexture()
	{
	 loading           = true;
		WWW www  = new WWW(url);
		yield return www;
		   // The old texture is destroyed before the new one is assigned, so replaced textures are
		   // freed.
		   Destroy(GetComponent<Renderer>().material.mainTexture);
		GetComponent<Renderer>().material.mainTexture = www.texture;
		www.Dispose();
		  loading    = false;
	}	
	
	void Update () 
	{ 
		 if(!loading)
		 {
		  StartCoroutine("ReloadTexture");
		 }
	}
}
