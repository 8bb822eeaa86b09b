/*
 * Holds one chat line as a Unity component; Fill stores sender, text and time, the object overload
 * using the message's ToString, and ToString renders "[time] name: text" with the culture's long
 * time pattern.
 */
using UnityEngine;
using ru.evrevex.logic;
using System;
using UnityEngine.UI;

public class ChatEntry : MonoBehaviour {
	
	public string Name { get; private set; }
	public string Msg { get; private set; }
	public DateTime TimeStamp { get; private set; }
	
	void Start () {
		
	}
	
	public void Fill(string name, string msg, DateTime time) {
		Name = name;
		Msg = msg;
		TimeStamp = time;
	}
	public void Fill(string name, object msg, DateTime time) {
		Fill(name, msg.ToString(), time);
	}
	
	public override string ToString ()
	{
        return string.Format("[{0}] {1}: {2}", TimeStamp.ToString("T"), Name, Msg);
	}
}
