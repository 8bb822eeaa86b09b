/*
 * Sets up a board of fifteen white and fifteen black chips in shared static arrays. These hold
 * each chip's point and height and each point's owner and count. SetChips stacks every white on
 * point 0 and every black on point 12. It then moves each chip whose given position differs from
 * its colour's start and recomputes stack heights in input order.
 */
using UnityEngine;

public static class TESTNardi
{
    public enum FirstPlayer
    {
        White,
        Black
    }

    public static int D1;
    public static int D2;
    public static int FD1;
    public static int FD2;
    public static FirstPlayer FP { set { if (value == FirstPlayer.White) { FD1 = 6; FD2 = 1; } else { FD1 = 1; FD2 = 6; } } }
    public static bool IsTEST = false;
    public static bool IsTESTPhoton = false;
    
    public static int[] ChipPos = new int[30];
    public static int[] ChipVertPos = new int[30];

    public static int[] UnitPlayer = new int[26];

    public static int[] UnitCount = new int[26];

    private static int wc = 0, bc = 15;

    public static void SetChips(int[] whitePos, int[] blackPos)
    {
        wc = 0;
        bc = 15;
        // Resets all chips to the starting stacks first, so positions from an earlier call never
        // carry over.
        for (int i = 0; i < ChipPos.Length; i++)
        {
            if (i < 15)
            {
                ChipPos[i] = 0;
                ChipVertPos[i] = i;
            }
            else
            {
                ChipPos[i] = 12;
                ChipVertPos[i] = i - 15;
            }
        }

        for (int i = 1; i < UnitPlayer.Length; i++)
        {
            UnitPlayer[i] = -1;
            UnitCount[i] = 0;
        }

        UnitCount[0] = 15;
        UnitPlayer[0] = 0;
        UnitCount[12] = 15;
        UnitPlayer[12] = 1;

        for (int i = 0; i < whitePos.Length; i++)
        {
            // A chip listed at point 0 stays on the starting stack and takes no new slot; a moved
            // chip takes the next slot from wc with a provisional height of 0.
            if (whitePos[i] != 0)
            {
                UnitPlayer[whitePos[i]] = 0;
                UnitCount[whitePos[i]]++;
                UnitCount[0]--;

                ChipPos[wc] = whitePos[i];
                ChipVertPos[wc] = 0;
                wc++;
            }
        }

        int pos = -1;
        // Raises heights by 1, or to one above the previous entry when the position equals it.
        // Indexes follow input order, not the moved slots, so the result depends on sorted input.
        for (int i = 0; i < whitePos.Length; i++)
        {
            ChipVertPos[i]++;
            if (whitePos[i] == pos)
                ChipVertPos[i] = ChipVertPos[i - 1] + 1;
            pos = whitePos[i];
        }

        for (int i = 0; i < blackPos.Length; i++)
        {
            if (blackPos[i] != 12)
            {
                UnitPlayer[blackPos[i]] = 1;
                UnitCount[blackPos[i]]++;
                UnitCount[12]--;

                ChipPos[bc] = blackPos[i];
                ChipVertPos[bc] = 0;
                bc++;
            }
        }
        pos = -1;
        for (int i = 0; i < blackPos.Length; i++)
        {
            ChipVertPos[i + 15]++;
            if (blackPos[i] == pos)
                ChipVertPos[i + 15] = ChipVertPos[i + 14] + 1;
            pos = blackPos[i];
        }

        // Undoes the earlier +1 shifts. For whitePos {3, 3}, the two moved chips go from heights
        // 0,0 to 1,2 and end at 0,1. The thirteen chips left on point 0 keep heights 2–14 until
        // this loop makes them 1–13.
        for (int i = 0; i < ChipVertPos.Length; i++)
        {
            if (ChipVertPos[i] > 0)
                ChipVertPos[i]--;
        }
    }
}
