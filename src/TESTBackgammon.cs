/*
 * Builds a configurable board layout in static arrays. SetChips starts from a fixed
 * fifteen-per-side layout and overlays the given positions. It then rebuilds each point's owner
 * and count and each chip's point and stack height. SetTestChips first pads short input with
 * whites on point 0 and blacks on point 23.
 */
using System;
using UnityEngine;

public static class TESTBackgammon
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
    /// <summary>
    /// White sets FD1 to 6 and FD2 to 1; Black swaps them.
    /// </summary>
    public static FirstPlayer FP { set { if (value == FirstPlayer.White) { FD1 = 6; FD2 = 1; } else { FD1 = 1; FD2 = 6; } } }
    public static bool IsTEST = false;
    public static bool IsTESTPhoton = false;

    /// <summary>
    /// Slots 0–14 hold white chips and 15–29 black ones, matching the wc and bc starting cursors.
    /// </summary>
    public static int[] ChipPos = new int[30];
    public static int[] ChipVertPos = new int[30];


    public static int[] UnitPlayer = new int[28];

    public static int[] UnitCount = new int[28];

    private static int wc = 0, bc = 15;

    public static void SetTestChips(int[] whitePosIn, int[] blackPosIn)
    {
        int[] whitePos = new int[15];
        int[] blackPos = new int[15];
        for (int i = 0; i < whitePos.Length; i++)
        {
            whitePos[i] = 0;
            blackPos[i] = 23;
        }

        Array.Copy(whitePosIn, whitePos, whitePosIn.Length);
        Array.Copy(blackPosIn, blackPos, blackPosIn.Length);

        SetChips(whitePos, blackPos);
    }

    public static void SetChips(int[] whitePosIn, int[] blackPosIn)
    {
        int[] whitePos = new int[] { 0, 0, 11, 11, 11, 11, 11, 16, 16, 16, 18, 18, 18, 18, 18 };
        int[] blackPos = new int[] { 23, 23, 12, 12, 12, 12, 12, 7, 7, 7, 5, 5, 5, 5, 5 }; ;

        Array.Copy(whitePosIn, whitePos, whitePosIn.Length);
        Array.Copy(blackPosIn, blackPos, blackPosIn.Length);

        wc = 0;
        bc = 15;
        for (int i = 0; i < UnitPlayer.Length; i++)
        {
            // Owner -1 marks an empty point; white is 0 and black 1.
            UnitPlayer[i] = -1;
            UnitCount[i] = 0;
        }
        for (int i = 0; i < whitePos.Length; i++)
        {
            UnitPlayer[whitePos[i]] = 0;
            UnitCount[whitePos[i]]++;

            ChipPos[wc] = whitePos[i];
            // Height is the stack index, so two whites on point 0 get heights 0 and 1.
            ChipVertPos[wc] = UnitCount[whitePos[i]] - 1;
            wc++;
        }

        for (int i = 0; i < blackPos.Length; i++)
        {
            UnitPlayer[blackPos[i]] = 1;
            UnitCount[blackPos[i]]++;

            ChipPos[bc] = blackPos[i];
            ChipVertPos[bc] = UnitCount[blackPos[i]] - 1;
            bc++;
        }
    }
}
