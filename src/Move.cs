/*
 * Describes one chip move between two board positions, optionally linked to a hit move, and turns
 * it into JSON or into a four-digit network string. PossibilityToMove holds two pairs of values in
 * which -1 means "not set" and reports which of them are filled.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using ru.evrevex.utils;

/// <summary>
/// With opt-in serialization only the four members marked JsonProperty are written, so the private
/// backing fields do not appear a second time in the JSON.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Move
{
    private int oldPos;
    private int newPos;
    private ChipModel chip;
    private Move hitMove;

    public Move(ChipModel chip, int oldPos, int newPos, Move hitMove = null)
    {
        Chip = chip;
        OldPos = oldPos;
        NewPos = newPos;
        HitMove = hitMove;
    }

    /// <summary>
    /// Leaves Chip and HitMove null, which is enough for ToNetString because it reads only the two
    /// positions.
    /// </summary>
    public Move(int oldPos, int newPos) : this(null, oldPos, newPos)
    {
    }

    public Move()
    {
    }

    [JsonProperty]
    public int OldPos
    {
        get { return oldPos; }
        set { oldPos = value; }
    }

    [JsonProperty]
    public int NewPos
    {
        get { return newPos; }
        set { newPos = value; }
    }

    [JsonProperty]
    public ChipModel Chip
    {
        get { return chip; }
        set { chip = value; }
    }

    [JsonProperty]
    public Move HitMove
    {
        get { return hitMove; }
        set { hitMove = value; }
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }

    public string ToNetString()
    {
        // Each position is zero-padded to two digits, so a move from 5 to 13 becomes "0513"; the
        // fixed four-character width holds only for positions 0 to 99.
        return OldPos.ToString("D2") + NewPos.ToString("D2");
    }
}

public class PossibilityToMove
{
    public int[] MinMax = new int[] { -1, -1 };
    public int[] MaxMin = new int[] { -1, -1 };

    public PossibilityToMove()
    {
    }

    public bool CanMax
    {
        // Only the first element of each array is checked.
        get { return MaxMin[0] != -1; }
    }

    public bool CanMin
    {
        get { return MinMax[0] != -1; }
    }

    public bool CanBoth
    {
        // True when either array has no -1 at all; for example MaxMin {3,5} with MinMax {-1,-1}
        // gives true.
        get { return !MaxMin.Contains(-1) || !MinMax.Contains(-1); }
    }

    public override string ToString()
    {
        return string.Format("[PosMoves]: MaxMin:[{0}], MinMax:[{1}]", U.ToString(MaxMin), U.ToString(MinMax));
    }
}
