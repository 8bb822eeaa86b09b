/*
 * One board point as a stack of chips that tracks its owner: Push sets Player to the pushed chip's
 * player, while Pop and Clear reset it to -1 once the stack is empty. These methods hide rather
 * than override the Stack ones, so calls through a Stack<ChipModel> reference skip the owner
 * update. Equality and hash use owner and count only.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System;

public class Unit : Stack<ChipModel>, System.IEquatable<Unit>
{
    public int Player = -1;
	public Unit() {
	}
	
	public int Chips { get {
		return Count;
		}
	}
	
	new public ChipModel Pop() {
		ChipModel ch = base.Pop();
		if (Count == 0) { Player = -1; };
		
		return ch;
	}
	
	new public void Push(ChipModel c) {
		base.Push(c);
		Player = c.Player;
	}
				
	public override bool Equals (object obj)
	{
		return Equals(obj as Unit);
	}
	
	public new void Clear() {
		base.Clear();
		Player = -1;
	}
	#region IEquatable implementation
	public bool Equals (Unit other)
	{	
		// If parameter is null, return false.
		if ((object)other == null)
		{
			return false;
		}

		// Return true if the fields match:
		return (Player == other.Player) && Chips == other.Chips;
	}
	#endregion
	
	public override int GetHashCode ()
	{	
		 return Player * 31 + Chips;
	}
	private string GetChips(ChipModel[] top) {
		string[] chip = new string[top.Length];
        for (int i = 0; i < top.Length; i++)
        {
            chip[i] = "{\"name\":\"" + top[i].Name + "\",\"pos\":" + top[i].Pos.ToString() + ",\"cpos\":"+top[i].CPos+"}";
        }
        return "[" + string.Join(",", chip) + "]";
			
	}
	
	public override string ToString ()
	{
        // Reverse lists chips bottom first, since a stack enumerates from the top.
        return string.Format("{{\"chips\":{0},\"player\":{1},\"top\":{2}}}", this.Chips, this.Player, GetChips(this.Reverse().ToArray()));
	}
}
