/*
 * Builds the menu screens: help with a page text and three buttons, registration with two buttons,
 * the dice statistics table, and the local statistics view. The local statistics view's Text
 * fields are filled by reflection, then its assigner is added. AddButtons puts a bare Button, with
 * no label child, on each named child and appends it to a panel's list.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildMenuScreens()
    {
        HelpView help = new GameObject("Help").AddComponent<HelpView>();
        help.ThisUIObject = Child(help.gameObject, "HelpUI");
        help.page = Child(help.ThisUIObject, "Page").AddComponent<Text>();
        // Buttons are listed in this order: FwdBtn, BackBtn, CloseBtn.
        AddButtons(help, help.ThisUIObject, "FwdBtn", "BackBtn", "CloseBtn");

        RegistrationView registration = new GameObject("Registration").AddComponent<RegistrationView>();
        registration.ThisUIObject = Child(registration.gameObject, "RegistrationUI");
        AddButtons(registration, registration.ThisUIObject, "BackBtn", "CloseBtn");

        BuildDiceStatistics();

        LocalStatisticsView statistics = new GameObject("LocalStatistics").AddComponent<LocalStatisticsView>();
        // GetFields() returns the public fields, so every public field of LocalStatisticsView gets
        // a Text from a child named after it. A public field that cannot hold a Text makes
        // SetValue throw.
        foreach (FieldInfo field in typeof(LocalStatisticsView).GetFields())
            field.SetValue(statistics, Child(statistics.gameObject, field.Name).AddComponent<Text>());
        // The assigner is added only after every field is set.
        statistics.gameObject.AddComponent<LocalStatisticsAssigner>();
    }

    /// <summary>
    /// The table of roll counts: a cell per pair of dice, cloned from the "DispNumProto" resource.
    /// Its buttons are UI buttons on a bare panel, since the menu view empties the sprite buttons' list.
    /// </summary>
    private static void BuildDiceStatistics()
    {
        GameObject cell = new GameObject("DispNumProto");
        cell.AddComponent<TextMesh>();
        // The cell template is registered as "DispNumProto" and carries one TextMesh.
        Engine.AddResource("DispNumProto", cell);

        GameObject statObject = new GameObject("DispStat");
        DispStat stat = statObject.AddComponent<DispStat>();
        stat.SelectedStat = statObject.AddComponent<SpriteRenderer>();
        // Pl and AI are sprites with no texture and a zero-size rect.
        stat.Pl = Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero);
        stat.AI = Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero);
        stat.Num11 = Child(statObject, "Num11").transform;
        stat.NumFolder = Child(statObject, "Nums").transform;
        stat.btns = new Native2dSimpleButtonWithText[0];
        GameObject buttons = Child(statObject, "StatButtons");
        // The assigner's tableButtons is the UIComponent on the StatButtons child.
        statObject.AddComponent<DispStatAssigner>().tableButtons = buttons.AddComponent<UIComponent>();
        // GetComponent gets back the assigner added on the line above; its buttons are listed in
        // this order: Player, AI, CloseStat.
        AddButtons(statObject.GetComponent<DispStatAssigner>().tableButtons, buttons, "Player", "AI", "CloseStat");
    }

    private static void AddButtons(UIComponent panel, GameObject parent, params string[] names)
    {
        // Buttons are appended after whatever the list already holds, in the order the names are
        // given.
        foreach (string name in names)
            panel.buttons.Add(Child(parent, name).AddComponent<Button>());
    }
}
