/*
 * Builds the daily bonus view, with its message Text and one button, and a separate object that
 * only gets the rewarded-video assigner.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The daily bonus panel and the rewarded video.
    /// </summary>
    static partial void BuildBonus()
    {
        DailyBonusView dailyBonus = new GameObject("DailyBonus").AddComponent<DailyBonusView>();
        dailyBonus.ThisUIObject = Child(dailyBonus.gameObject, "DailyBonusUI");
        dailyBonus.message = Child(dailyBonus.ThisUIObject, "DailyBonusMessage").AddComponent<Text>();
        // TakeBtn is the only entry in the view's button list.
        AddButtons(dailyBonus, dailyBonus.ThisUIObject, "TakeBtn");

        new GameObject("RewardedVideo").AddComponent<RewardedVideoAssigner>();
    }
}
