/*
 * Models the board as an array of Unit stacks plus a static name-to-chip registry. The base
 * constructor builds 26 units and puts 15 white chips on unit 0 and 15 black on unit 12. BGBoard
 * builds 28 units, lays out a backgammon start and converts the position to a 28-number array.
 * When TESTNardi.IsTEST is set, Init ends by replacing the layout with that class's tables. Only
 * units is serialized to JSON, and equality compares units one by one.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System;

[JsonObject(MemberSerialization.OptIn)] // no normal class
public class Board : IEquatable<Board> {
	
	public Board() {
		
	}

	/// <summary>
	/// Shared by all boards and filled by Init; Dictionary.Add throws on a duplicate name, so it
	/// must be emptied before another board is initialized with chips of the same names.
	/// </summary>
	public static Dictionary<string, ChipModel> chips = new Dictionary<string, ChipModel>();

	[JsonProperty]
	public Unit[] units { get; set; }
	
	public Board(ChipModel[] chips)
	{
		units = new Unit[26];
		for (int i = 0; i < units.Length; i++)
		{			
			units[i] = new Unit();
			units[i].Player = -1;
		}
		
		Init(chips);
	}
	
	public virtual void Init(ChipModel[] chips)
	{	
		// default white
		int player = 0;
	    // default black
		int player1 = 1;
		
		// default 
		for (int i = 0; i < 15; i++)
		{
			// white
			chips[i].Pos = 0;
			chips[i].Player = player;
			chips[i].Name = "White "+(i+1).ToString();
			units[0].Push(chips[i]);
			// CPos records the chip's height in its stack, counted after the push, so the bottom
			// chip gets 0.
			chips[i].CPos = units[0].Count-1; // save the position
			
		    Board.chips.Add(chips[i].Name, chips[i]);
			
			// black
			chips[i + 15].Pos = 12;
			chips[i + 15].Player = player1;
			chips[i + 15].Name = "Black " + (i+16).ToString();
			units[12].Push(chips[i + 15]);
            chips[i + 15].CPos = units[12].Count - 1; // save the position
			
		    Board.chips.Add(chips[i + 15].Name, chips[i + 15]);
			
		}
		
		if (TESTNardi.IsTEST) Test(chips);
	}
	
	public void Test(ChipModel[] chips)
	{		
		
		// Empties every unit and sets its owner from the test table; each chip then takes the
		// owner of the unit it is placed on, while CPos comes from its own table rather than the
		// stack height.
		for (int i = 0; i < units.Length; i++)
		{	
			units[i].Clear();
			units[i].Player = TESTNardi.UnitPlayer[i];
		}
		
		for (int i = 0; i < chips.Length; i++)
		{
			chips[i].Pos = TESTNardi.ChipPos[i];
			chips[i].Player = units[TESTNardi.ChipPos[i]].Player;
			chips[i].CPos = TESTNardi.ChipVertPos[i];
            units[TESTNardi.ChipPos[i]].Push(chips[i]);
		}
	}
	
	private string GetUnits(Unit[] units) {
		string[] elements = new string[units.Length]; 
        for (int i = 0; i < units.Length; i++) 
        { elements[i] = "{\"" + i.ToString() + "\":" + units[i].ToString() + "}"; }         
		return string.Join(",", elements);
	}
	
	#region implemented abstract members of Board
	public override string ToString ()
	{
        // Produces a "board" property fragment with no outer braces, such as
        // "board":[{"0":...},{"1":...}], for embedding in a larger JSON object.
        return string.Format("\"board\":[{0}]", GetUnits(units));
	}
	
	public override bool Equals (object obj)
	{
		return Equals(obj as Board);
	}
	
	public bool Equals(Board other) {
		if ((object)other == null)
            return false;
        // SequenceEqual uses Unit.Equals, so two boards match when every point has the same owner
        // and chip count, whatever chips sit there.
        return units.SequenceEqual(other.units);
    }

    public override int GetHashCode() {
        // Folds the unit hashes with 17 and 31, consistent with Equals; the value changes whenever
        // a chip moves.
        return units.Aggregate(17, (hash, unit) => hash * 31 + unit.GetHashCode());
    }

    public String ToDebugString() {
	    return string.Format("\"board\":[{0}]", GetDebugUnits(units));
	}

    private String GetDebugUnits(Unit[] units) {
        string[] elements = new string[units.Length];
        for (int i = 0; i < units.Length; i++) {
            elements[i] = "{\"" + i.ToString() + "\":" + string.Format("{{\"Top.Count\":{0},\"player\":{1}}}", units[i].Count, units[i].Player) + "}";
        }
        return string.Join(",", elements);
    }
	#endregion

}



[JsonObject(MemberSerialization.OptIn)] // no normal class
public class BGBoard : Board {

	public BGBoard(ChipModel[] chips) {
		// Indices 0 to 23 are points; 24 to 27 are the four extra slots that ToGNUFormat places at
		// the ends of its array.
		units = new Unit[28];
		for (int i = 0; i < units.Length; i++) {			
			units[i] = new Unit();
			units[i].Player = -1;
		}
		
		Init(chips);
	}
		
	public override void Init(ChipModel[] chips)
	{	
		// default white
		int player = 0;
	    // default black
		int player1 = 1;
		
		// White backgammon
		// init white checkers position (2 5 3 5)		

		// default 
		for (int i = 0; i < 2 /* base position for 2 */; i++)
		{			
			// white
			chips[i].Pos = 0;
			chips[i].Player = player;
			chips[i].Name = "w"+(i+1).ToString();
			units[0].Push(chips[i]);
			
			chips[i].CPos = units[0].Count - 1; // save the position
			
		    Board.chips.Add(chips[i].Name, chips[i]);
			
			// black (b1 - bottom, black forward)
			chips[i + 15].Pos = 23;
			chips[i + 15].Player = player1;
			chips[i + 15].Name = "b"+(i+16).ToString();
			units[23].Push(chips[i + 15]);
            chips[i + 15].CPos = units[23].Count - 1; // save the position
			
		    Board.chips.Add(chips[i + 15].Name, chips[i + 15]);
			
		}
		
		// pos	- position on the board
		// pl 	- player
		
		// board pos 12
		for (int i = 2; i < 7; i++)
		{			
			// white
			chips[i].Pos = 11;
			chips[i].Player = player;
			chips[i].Name = "w"+(i+1).ToString();
			units[11].Push(chips[i]);
			chips[i].CPos = units[11].Count - 1; // save the position			
		    Board.chips.Add(chips[i].Name, chips[i]);
			
						
			// black (b1 - bottom, black forward)
			chips[i + 15].Pos = 12;
			chips[i + 15].Player = player1;
			chips[i + 15].Name = "b"+(i+16).ToString();
			units[12].Push(chips[i + 15]);
            chips[i + 15].CPos = units[12].Count - 1; // save the position
			
		    Board.chips.Add(chips[i + 15].Name, chips[i + 15]);
			
		}
		
		// board pos 17
		for (int i = 7; i < 10; i++)
		{			
			// white
			chips[i].Pos = 16;
			chips[i].Player = player;
			chips[i].Name = "w"+(i+1).ToString();
			units[16].Push(chips[i]);
			chips[i].CPos = units[16].Count - 1; // save the position			
		    Board.chips.Add(chips[i].Name, chips[i]);
			
						
			// black (b1 - bottom, black forward)
			chips[i + 15].Pos = 7;
			chips[i + 15].Player = player1;
			chips[i + 15].Name = "b"+(i+16).ToString();
			units[7].Push(chips[i + 15]);
            chips[i + 15].CPos = units[7].Count - 1; // save the position
			
		    Board.chips.Add(chips[i + 15].Name, chips[i + 15]);
			
		}		
		
		// board pos 19
		for (int i = 10; i < 15; i++)
		{			
			// white
			chips[i].Pos = 18;
			chips[i].Player = player;
			chips[i].Name = "w"+(i+1).ToString();
			units[18].Push(chips[i]);
			chips[i].CPos = units[18].Count - 1; // save the position			
		    Board.chips.Add(chips[i].Name, chips[i]);
			
						
			// black (b1 - bottom, black forward)
			chips[i + 15].Pos = 5;
			chips[i + 15].Player = player1;
			chips[i + 15].Name = "b"+(i+16).ToString();
			units[5].Push(chips[i + 15]);
            chips[i + 15].CPos = units[5].Count - 1; // save the position
			
		    Board.chips.Add(chips[i + 15].Name, chips[i + 15]);
			
		}
		
		units[26].Player = -1;
		units[27].Player = -1;
		
		if (TESTNardi.IsTEST) Test(chips);
	}

    /// <summary>
    /// Builds a 28-entry array: entry 0 is unit 26 negated, entries 1 to 24 hold points 0 to 23
    /// with player 0's chips negative and others positive, 25 is unit 27, 26 is unit 25 and 27 is
    /// unit 24 negated. For example three white chips on point 0 give entry 1 = -3, and an empty
    /// point gives 0 because its count is zero.
    /// </summary>
    public int[] ToGNUFormat() {
		
				
		int[] Gnu = new int[units.Length];
		
		for (int i = 0; i < Gnu.Length; i++){
			
			if (i == 0) {
				Gnu[i] = -units[26].Chips;
			}
			
			if (i > 0 && i < 25) {
				if (units[i-1].Player == 0) {
				 Gnu[i] = -units[i-1].Chips;	
				} else {
					Gnu[i] = units[i-1].Chips;
				}
			}
			
			if (i == 25) {
				Gnu[i] = units[27].Chips;
			}
			
			if (i == 26) {
				Gnu[i] = units[25].Chips;
			}
			
			if (i == 27) {				
				Gnu[i] = -units[24].Chips;
			}
		}
		
		return Gnu;
	}
	
		
}
