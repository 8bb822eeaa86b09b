using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The connection to the game server (the network bridge and the queue of network commands) and
    /// the money tables' panel with a slot per table.
    /// </summary>
    static partial void BuildOnline()
    {
        GameObject network = new GameObject("Network");
        network.AddComponent<NetworkComponent>();
        network.AddComponent<QueueController>();
        network.AddComponent<NetworkAssigner>();

        MoneyGamesView tables = new GameObject("MoneyGames").AddComponent<MoneyGamesView>();
        tables.ThisUIObject = Child(tables.gameObject, "MoneyGamesUI");
        tables.balance = Child(tables.ThisUIObject, "Balance").AddComponent<Text>();
        tables.level = Child(tables.ThisUIObject, "Level").AddComponent<Text>();
        AddButtons(tables, tables.ThisUIObject, "UseBoardBtn", "BuyCoinsBtn", "GetFreeCoins", "MainMenuBtn");
        tables.useBoard = Child(tables.buttons[0].gameObject, "Text").AddComponent<Text>();
        tables.tables = new Button[10];
        for (int i = 0; i < tables.tables.Length; i++)
        {
            tables.tables[i] = Child(tables.ThisUIObject, "Table" + i).AddComponent<Button>();
            Child(tables.tables[i].gameObject, "Text").AddComponent<Text>();
        }
    }
}
