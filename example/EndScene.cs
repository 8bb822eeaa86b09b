/*
 * Builds two views for the end of a game. The first is the result view: its UI object holds three
 * labelled buttons, a bare Share text, images, texts and the rematch-invitation line. The second
 * is the roll statistics view, whose row template is kept inactive. Buttons come from Button,
 * which puts the label on a child, so the labels are read back with GetComponentInChildren.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The result panel of a Bluetooth or online game, and an online match's roll statistics.
    /// </summary>
    static partial void BuildEnd()
    {
        GameObject resultObject = new GameObject("UIGameResult");
        UIGameResult result = resultObject.AddComponent<UIGameResult>();
        GameObject ui = result.ThisUIObject = Child(resultObject, "ResultUI");
        Button rematch = Button(ui, "Rematch"), menu = Button(ui, "MainMenu"), rollStat = Button(ui, "RollStat");
        // The list is in this order: rematch, main menu, roll statistics.
        result.buttons.AddRange(new[] { rematch, menu, rollStat });
        result.RematchBtnText = rematch.GetComponentInChildren<Text>();
        result.MenuBtnText = menu.GetComponentInChildren<Text>();
        result.RollStatBtnText = rollStat.GetComponentInChildren<Text>();
        // Share gets only a Text and no Button, unlike the three buttons above.
        result.ShareBtnText = Child(ui, "Share").AddComponent<Text>();
        result.ResultImage = Child(ui, "ResultImage").AddComponent<Image>();
        // The win sprite is first and the lose sprite second; nothing but the name tells them
        // apart.
        result.results = new[] { Named("you won"), Named("you lose") };
        result.MyName = Child(ui, "MyName").AddComponent<Text>();
        result.OppName = Child(ui, "OppName").AddComponent<Text>();
        result.MyAva = Child(ui, "MyAva").AddComponent<Image>();
        result.OppAva = Child(ui, "OppAva").AddComponent<Image>();
        result.GameResult = Child(ui, "Result").AddComponent<Text>();
        result.WinAmount = Child(ui, "WinAmount").AddComponent<Text>();
        result.Balance = Child(ui, "Balance").AddComponent<Text>();
        result.Tips = Child(ui, "Tips").AddComponent<Text>();
        result.InvRematch = Child(ui, "InvRematch").AddComponent<Image>();
        // RematchLine is a child of InvRematch's object, so the text sits under that image.
        result.invRematchText = Child(result.InvRematch.gameObject, "RematchLine").AddComponent<Text>();

        GameObject statObject = new GameObject("RollStatistic");
        RollStatisticView stat = statObject.AddComponent<RollStatisticView>();
        stat.ThisUIObject = Child(statObject, "RollStatisticUI");
        // The list is in this order: CopyMe, CopyOpp, Back.
        stat.buttons.AddRange(new[] { Button(stat.ThisUIObject, "CopyMe"), Button(stat.ThisUIObject, "CopyOpp"), Button(stat.ThisUIObject, "Back") });
        stat.MyName = Child(stat.ThisUIObject, "StatMyName").AddComponent<Text>();
        stat.OppName = Child(stat.ThisUIObject, "StatOppName").AddComponent<Text>();
        stat.MyHash = Child(stat.ThisUIObject, "MyHash").AddComponent<Text>();
        stat.OppHash = Child(stat.ThisUIObject, "OppHash").AddComponent<Text>();
        stat.RowsParent = Child(stat.ThisUIObject, "Rows").transform;
        // The row prefab: "Roll: 001:", then this player's and the opponent's roll.
        GameObject row = new GameObject("Roll");
        RollStatisticItem item = row.AddComponent<RollStatisticItem>();
        item.Row = Child(row, "Text").AddComponent<Text>();
        // Index 0 is this player's roll and index 1 the opponent's.
        item.Rolls = new[] { Child(row, "Mine").AddComponent<Text>(), Child(row, "Theirs").AddComponent<Text>() };
        // The template is made inactive so that it never shows by itself; RowPrefab holds its
        // RollStatisticItem.
        row.SetActive(false);
        stat.RowPrefab = item;
    }

    /// <summary>
    /// Returns a sprite made with no texture and a zero-size rect, carrying only the name it is
    /// given.
    /// </summary>
    private static Sprite Named(string name)
    {
        Sprite sprite = Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
