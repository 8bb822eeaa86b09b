using System;
using System.IO;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Opens the shop: the store lists its coin packs in Controller.shop, the boards sold for coins
    /// are added from the board list (Boards.txt beside the program, "id;name;price in coins" a line),
    /// and the shop is shown. args[0], when given, is the state Back returns to; else the main menu.
    /// </summary>
    public class AppShopInit : NardiUnityLogicAdvanced
    {
        public AppShopInit()
        {
        }

        public override void OnEnter(params object[] args)
        {
            Controller.shop = new ItemCollection();
            ParentAdvanced.DoGlobalEvent(this, "on_init_unibill", Controller.shop);
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Boards.txt")))
            {
                string[] board = line.Split(';');
                Controller.shop.Add(new ItemModel { ItemId = board[0], ItemName = board[1], Price = board[2], Local = true });
            }
            ParentAdvanced.SetActiveLogic("appshopready", args.Length > 0 ? args[0] : "init");
        }
    }
}
