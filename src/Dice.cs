/*
 * Keeps the current pair of dice values and counts how often each ordered pair has come up. Values
 * come from a Mersenne Twister seeded with the current UTC file time; FirstRoll redraws until the
 * two values differ, and test mode overrides the results. For each player, 6x6 tables for the
 * current game, for all games and for online play are incremented on each counted roll. The game
 * and all-time tables are written to PlayerPrefs after each update and loaded back in the static
 * constructor. ToJsonString and DebugDices format values for output.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PseudoRandom;
using ru.evrevex.utils;
using UnityEngine;

public static class Dice {

    static int d1, d2;

    public static bool IsLocal = false;

    /// <summary> показывает слетели ли уже кости из глобал стейта или конечный результат </summary>
    public static bool Rolling = false;
	public static bool IsPercent = false;

    static MersenneTwister mt;
    public static int[] NumOfRollsGame
    {
        get; private set;
    }
    public static int[] NumOfRolls {
        get; private set;
    }
    public static int[] NumOfRollsMP
    {
        get; private set;
    }

	/// <summary>
	/// These tables are indexed [first die - 1][second die - 1]. Disp and DispAI hold all-time
	/// counts for players 1 and 0, the Game pair holds the same for the current game, and the MP
	/// pair holds online counts for this side and the opponent.
	/// </summary>
	public static int[][] Disp = new int[6][];
    public static int[][] DispAI = new int[6][];

    public static int[][] DispGame = new int[6][];
    public static int[][] DispAIGame = new int[6][];

    public static int[][] DispMPU = new int[6][];
    public static int[][] DispMPOpp = new int[6][];
        
    /// <summary>
    /// Rolls per player since the last reset, indexed by the flipped player value in Roll.
    /// </summary>
    static int[] rollCounter = new int[2];


    public struct DicesData {
        public byte[][] Dices;
        public int DoubleCount;
        public int Pips;
    }
    
    static Dice() {
        // Static field initialisers have already run at this point, so the outer jagged arrays
        // exist before their rows are allocated.
        mt = new MersenneTwister((ulong)System.DateTime.Now.ToFileTimeUtc());
		for (int i = 0; i < Disp.Length; i++) {
			Disp[i] = new int[6];
            DispAI[i] = new int[6];

            DispGame[i] = new int[6];
            DispAIGame[i] = new int[6];

            DispMPU[i] = new int[6];
            DispMPOpp[i] = new int[6];

			NumOfRolls = new int[2];
            NumOfRollsGame = new int[2];
            NumOfRollsMP = new int[2];
		}
        

        // Counters are zeroed before loading, so saved values take effect; GetStat(0) and
        // GetStat(1) load the per-game tables, and the "all" calls load the all-time tables.
        ResetDices();

        GetStat(0);
        GetStat(1);

        GetStat("all", 0);
        GetStat("all", 1);
    }
    
    static Queue<byte[]>[] dices = new Queue<byte[]>[2];
    public static Queue<byte[]>[] Dices {
        get { return dices; }
        set { dices = value; }
    }
    static Queue<byte[]> prevFiveDices = new Queue<byte[]>();

    static Queue<int[]>[] pregeneratedDices = new Queue<int[]>[2];

    public static int D1
    {
        get { return d1; }
        set {
            d1 = value;
        }
    }

    public static int D2
    {
        get { return d2; }
        set {
            d2 = value;
        }
    }

    /// <summary>
    /// New zeroed rows replace the old ones, so any held reference to an old row keeps its counts.
    /// </summary>
    public static void ResetMPDicesStat() {
        NumOfRollsMP = new int[2];
        for (int i = 0; i < DispMPU.Length; i++) {
            DispMPU[i] = new int[6];
            DispMPOpp[i] = new int[6];
        }
    }

    public static void FirstRoll() {
        D1 = mt.genrand_N(6) + 1;
        D2 = mt.genrand_N(6) + 1;
        // Only D2 is redrawn, so the opening roll is never a double and D1 keeps its first value.
        while (D1 == D2) {
            D2 = mt.genrand_N(6) + 1;
        }
        // A new game zeroes the per-game and online roll counters but leaves the tables unchanged.
        NumOfRollsGame = new int[2];
        NumOfRollsMP = new int[2];

        // Test values replace the random ones after the check, so they may be equal.
        if (TESTNardi.IsTEST) {
            D1 = TESTNardi.FD1;
            D2 = TESTNardi.FD2;
        }
    }
	
	public static void Roll(){
		D1 = mt.genrand_N(6) + 1;
		D2 = mt.genrand_N(6) + 1;
    }
    
    public static void Roll(bool isHotseat, int player) {
        // The player is flipped here and flipped back for SetStat, so counts go to the caller's
        // player while rollCounter uses the other index: Roll(false, 1) records under player 1 and
        // increments rollCounter[0].
        player = 1 - player;
        D1 = mt.genrand_N(6) + 1;
        D2 = mt.genrand_N(6) + 1;
        // Hotseat games record no statistics.
        if (!isHotseat) {
            SetStat(D1, D2, 1-player);
            SetStat("all", D1, D2, 1 - player);
        }       
        // Test overrides are applied after recording, so the tallies hold the random values rather
        // than the test values.
        if (TESTNardi.IsTEST) {
            D1 = TESTNardi.D1;
            D2 = TESTNardi.D2;
        }
        rollCounter[player]++;
    }

    public static string DebugDices(byte[][] dices) {
        string[] ds = new string[dices.Length];
        for (int i = 0; i < ds.Length; i++) {
            // Byte entries are stored zero-based and printed one-based: {0, 5} becomes "1:6".
            ds[i] = string.Join(":", new List<byte>(dices[i]).ConvertAll(delegate(byte x) {
                return (x + 1).ToString();
            }).ToArray());
        }
        return U.ToString(ds);
    }

    public static string DebugDices(int[][] dices) {
        string[] ds = new string[dices.Length];
        for (int i = 0; i < ds.Length; i++) {
            ds[i] = string.Join(":", new List<int>(dices[i]).ConvertAll(delegate(int x) {
                return x.ToString();
            }).ToArray());
        }
        return U.ToString(ds);
    }

    static void SetStat(int d1, int d2, int player) {
        SetStat("game", d1, d2, player);
    }

    /// <summary>
    /// Online rolls update only the in-memory MP tables; nothing is written to PlayerPrefs.
    /// </summary>
    public static void SetStatOnline(int d1, int d2, bool me) {
        if (me) {
            NumOfRollsMP[1]++;
            DispMPU[d1 - 1][d2 - 1]++;
        } else {
            NumOfRollsMP[0]++;
            DispMPOpp[d1 - 1][d2 - 1]++;
        }
    }
    
    /// <summary>
    /// Player 1 updates Disp or DispGame, and any other value falls to the DispAI branch; stat
    /// "game" selects the per-game table, and any other string selects the all-time one.
    /// </summary>
    static void SetStat(string stat, int d1, int d2, int player) {        
        string[] rows = new string[Disp.Length];

        int c = 0;
        if (player == 1) {
            if (stat == "game") {
                DispGame[d1 - 1][d2 - 1]++;
                NumOfRollsGame[player]++; 
                c = NumOfRollsGame[player]; 
            } else {
                Disp[d1 - 1][d2 - 1]++;
                NumOfRolls[player]++;
                c = NumOfRolls[player];
            }
            
			// Each row becomes six "row:col:count" entries, such as "1:1:4,1:2:0", and rows are
			// joined with commas too, so the stored string is one flat list of 36 entries.
			int k = 0;
			for (int i = 0; i < Disp.Length; i++)
            {
                string[] p = new string[Disp[i].Length];
                for (int j = 0; j < Disp[i].Length; j++) {
                    if (stat == "game") {
                        p[j] = (i+1).ToString()+":"+(j+1).ToString()+":"+DispGame[i][j].ToString();
                    } else {
                        p[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + Disp[i][j].ToString();
                    }
                }
                rows[k] = string.Join(",", p);
                k++;
            }
        } else {
            if (stat=="game") {
                DispAIGame[d1 - 1][d2 - 1]++;
                NumOfRollsGame[player]++;
                c = NumOfRollsGame[player];
            } else {
                DispAI[d1 - 1][d2 - 1]++;
                NumOfRolls[player]++;
                c = NumOfRolls[player];
            }
                        int k = 0;
            for (int i = 0; i < DispAI.Length; i++)
            {
                string[] p = new string[DispAI[i].Length];
                for (int j = 0; j < DispAI[i].Length; j++) {
                    if (stat == "game") {
                        p[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + DispAIGame[i][j].ToString();
                    } else {
                        p[j] = (i + 1).ToString() + ":" + (j + 1).ToString() + ":" + DispAI[i][j].ToString();
                    }
                }
                rows[k] = string.Join(",", p);
                k++;
            }
        }

        // Keys join "dispers_", the stat and the player, for example "dispers_game1" and
        // "dispers_ctr_game1"; the roll counter is stored under its own key.
        PlayerPrefs.SetString("dispers_" + stat + player, string.Join(",", rows));
        PlayerPrefs.SetString("dispers_ctr_" + stat + player, c.ToString());
        PlayerPrefs.Save();
    }

    static void GetStat(int player) {
        GetStat("game", player);
    }

    static void GetStat(string stat, int player) {
        string saved = PlayerPrefs.GetString("dispers_" + stat + player, string.Empty);
        string c = PlayerPrefs.GetString("dispers_ctr_" + stat + player, "0");
        // A missing or empty string leaves the tables as they are; otherwise each entry's three
        // fields are parsed back into their cell, and the saved counter is reapplied for each
        // entry.
        if (saved.Length > 0) {
            string[] entries = saved.Split(',');
            for (int i = 0; i < entries.Length; i++) {
                if (entries[i].Length > 0) {
                    var fields = entries[i].Split(':');
                    if (player == 1) {
                        if (stat == "game") {
                            DispGame[int.Parse(fields[0]) - 1][int.Parse(fields[1]) - 1] = int.Parse(fields[2]);
                            NumOfRollsGame[player] = int.Parse(c);
                        } else {
                            Disp[int.Parse(fields[0]) - 1][int.Parse(fields[1]) - 1] = int.Parse(fields[2]);
                            NumOfRolls[player] = int.Parse(c);
                        }
                    } else {
                        if (stat == "game") {
                            DispAIGame[int.Parse(fields[0]) - 1][int.Parse(fields[1]) - 1] = int.Parse(fields[2]);
                            NumOfRollsGame[player] = int.Parse(c);
                        } else {
                            DispAI[int.Parse(fields[0]) - 1][int.Parse(fields[1]) - 1] = int.Parse(fields[2]);
                            NumOfRolls[player] = int.Parse(c);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the per-game keys and tables are cleared; all-time statistics remain.
    /// </summary>
    public static void ResetGameStat() {
        PlayerPrefs.DeleteKey("dispers_game0");
        PlayerPrefs.DeleteKey("dispers_game1");
        PlayerPrefs.DeleteKey("dispers_ctr_game0");
        PlayerPrefs.DeleteKey("dispers_ctr_game1");
        PlayerPrefs.Save();
        for (int i = 0; i < 6; i++) {
            Array.Clear(DispGame[i], 0, DispGame[i].Length);
            Array.Clear(DispAIGame[i], 0, DispAIGame[i].Length);
            
        }
        ResetDices();
    }

    static void ResetDices() {
        NumOfRollsGame = new int[2];
        NumOfRollsMP = new int[2];
        rollCounter = new int[2];
    }

    public static string ToJsonString() {
        // This yields a JSON fragment, not a whole object: D1 3 and D2 5 give "dices":[3,5].
        return string.Format("\"dices\":[{0}]", 
            string.Join(",", new string[] {            
                D1.ToString(),            
                D2.ToString(),
            })
        );
    }

    public static string ToString(){
        return string.Format("[Dice] D1: {0}, D2: {1}", D1.ToString(), D2.ToString());
    }
}
