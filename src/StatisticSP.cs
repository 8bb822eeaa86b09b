/*
 * Keeps single-player counters in static fields mirrored to PlayerPrefs. On first use of the
 * class, the static constructor loads each key with a default of 0. Every setter stores the new
 * value and calls PlayerPrefs.Save at once, so each assignment is written through.
 */
using UnityEngine;

public static class StatisticSP
{
    static int games;
    public static int Games
    {
        get { return games; }
        set
        {
            // An increment such as Games++ reads through the getter, then saves via this setter,
            // giving one save per change.
            games = value;
            PlayerPrefs.SetInt("games", games);
            PlayerPrefs.Save();
        }
    }
    static int wins;
    public static int Wins
    {
        get { return wins; }
        set
        {
            wins = value;
            PlayerPrefs.SetInt("wins", wins);
            PlayerPrefs.Save();
        }
    }
    static int oin;
    public static int Oin
    {
        get { return oin; }
        set
        {
            oin = value;
            PlayerPrefs.SetInt("oin", oin);
            PlayerPrefs.Save();
        }
    }
    static int mars;
    public static int Mars
    {
        get { return mars; }
        set
        {
            mars = value;
            PlayerPrefs.SetInt("mars", mars);
            PlayerPrefs.Save();
        }
    }
    static int koks;
    public static int Koks
    {
        get { return koks; }
        set
        {
            koks = value;
            PlayerPrefs.SetInt("koks", koks);
            PlayerPrefs.Save();
        }
    }
    static int scores;
    public static int Score
    {
        get { return scores; }
        set
        {
            scores = value;
            // Score is stored under the key aiscore rather than score, and the constructor reads
            // the same key.
            PlayerPrefs.SetInt("aiscore", scores);
            PlayerPrefs.Save();
        }
    }

    static int aimars;
    public static int AIMars
    {
        get { return aimars; }
        set
        {
            aimars = value;
            PlayerPrefs.SetInt("aimars", aimars);
            PlayerPrefs.Save();
        }
    }

    static StatisticSP()
    {
        games = PlayerPrefs.GetInt("games", 0);
        wins = PlayerPrefs.GetInt("wins", 0);
        oin = PlayerPrefs.GetInt("oin", 0);
        mars = PlayerPrefs.GetInt("mars", 0);
        koks = PlayerPrefs.GetInt("koks", 0);
        scores = PlayerPrefs.GetInt("aiscore", 0);
        aimars = PlayerPrefs.GetInt("aimars", 0);
    }

}
