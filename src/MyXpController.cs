/*
 * Maps a total experience count onto a fixed table of 19 levels and reports progress inside the
 * current level. The constructor fills the table once, and XpToLvl, CurXpByLvl and GetNeedXp all
 * read it. Each entry's xpLvlUp is the step needed to reach that entry from the one before.
 */
using System.Collections.Generic;
using System.Linq;

class GameLevel
{
    public int level;
    public int xpLvlUp;
    public int coinsReward;
    public GameLevel(int lvl, int xp, int coins)
    {
        this.level = lvl;
        this.xpLvlUp = xp;
        this.coinsReward = coins;
    }
}

public class MyXpController
{
    
    List<GameLevel> levels;
    private int maxLvl;

    public MyXpController()
    {
        levels = new List<GameLevel>();

        levels.Add(new GameLevel(1,0,0));
        levels.Add(new GameLevel(2,50,100));
        levels.Add(new GameLevel(3,100,200));
        levels.Add(new GameLevel(4,500,300));
        levels.Add(new GameLevel(5,750,500));
        levels.Add(new GameLevel(6,1000,750));
        levels.Add(new GameLevel(7,1500,1000));
        levels.Add(new GameLevel(8,2500,1250));
        levels.Add(new GameLevel(9,3750,1500));
        levels.Add(new GameLevel(10,5000,2000));
        levels.Add(new GameLevel(11,6500,2500));
        levels.Add(new GameLevel(12,8500,3000));
        levels.Add(new GameLevel(13,11000,3750));
        levels.Add(new GameLevel(14,15000,4500));
        levels.Add(new GameLevel(15,25000,5250));
        levels.Add(new GameLevel(16,40000,6000));
        levels.Add(new GameLevel(17,50000,7000));
        levels.Add(new GameLevel(18,75000,8000));
        levels.Add(new GameLevel(19,100000,9000));
        maxLvl = levels.Max(l => l.level);
    }

    /// <summary>
    /// Adds steps until the running total exceeds xp, then returns the level before that. For 120
    /// the totals are 0, 50, 150; 150 &gt; 120 stops at index 2, giving level 2. Expects xp of 0 or
    /// more, and xp past every total yields 19.
    /// </summary>
    public int XpToLvl(int xp)
    {
        int xpInLvls = 0;
        int i;
        for (i = 0; i < levels.Count; i++)
        {
            xpInLvls += levels[i].xpLvlUp;
            if (xpInLvls > xp)
            {
                break;
            }
        }
        return levels[i-1].level;
    }

    public int CurXpByLvl(int lvl, int myxp)
    {
        if (lvl == maxLvl)
            return -1;
        int xpInLvls = 0;
        for (int i = 0; i < lvl; i++)
        {
            xpInLvls += levels[i].xpLvlUp;
        }
        // For level 2 with 120 xp this is 120 - (0 + 50) = 70.
        return myxp - xpInLvls;
    }
    public int GetNeedXp(int lvl)
    {
        if (lvl == maxLvl)
            return -1;
        // For level 2 this is entry 2's step, 100, the amount still needed to reach level 3.
        return levels[lvl].xpLvlUp;
    }
}
