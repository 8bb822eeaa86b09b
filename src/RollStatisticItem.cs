using UnityEngine;
using UnityEngine.UI;
using System;

public class RollStatisticItem : MonoBehaviour {
public Text Row;
public Text[] Rolls;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// rolls must have exactly as many entries as there are Rolls labels, or this throws.
	/// </summary>
	public void SetStatistic(int row, string[] rolls) {
		if (rolls.Length != Rolls.Length) {
			throw new ArgumentException ("Wrong number of rolls");
		}
		// Zero-pads the row number to three digits, for example 7 becomes "007:".
		Row.text = row.ToString("D3") + ":";
		for (int i = 0; i < rolls.Length; i++) {
			Rolls [i].text = rolls [i];
		}
	}
}
