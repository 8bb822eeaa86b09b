using UnityEngine;
using UnityEngine.UI;
using ru.evrevex.logic;

/// <summary>
/// Marker type; UIBotPanel finds its object among children to use as ThisUIObject.
/// </summary>
public class UIObject : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
