using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// The shop on screen. An item's button buys it: a coin pack from the store, a board for coins,
    /// or chooses a board already owned. Restore restores the purchases; Back and Escape close the
    /// shop and return to the state given on entry (kept when the shop is entered again without one).
    /// </summary>
    public class AppShopReady : NardiUnityLogicAdvanced
    {
        private string back;

        public AppShopReady()
        {
        }

        public override void OnEnter(params object[] args)
        {
            if (args.Length > 0)
                back = (string)args[0];
            ParentAdvanced.DoGlobalEvent(this, "on_show_shop", Controller.shop, Controller.Balance, PlayerPrefs.GetString("choose_game_board", string.Empty));
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_BuyBtn":
                    string id = (string)((object[])args[1])[0];
                    ItemModel item = Controller.shop.Find(i => i.ItemId == id);
                    if (!item.Local)
                        ParentAdvanced.SetActiveLogic("appshopglobalbuy", id);
                    else if (item.Owned)
                        Controller.ChooseBoard = item;
                    else
                        ParentAdvanced.SetActiveLogic("appshoplocalbuy", id);
                    break;
                case "btn_RestoreBtn":
                    ParentAdvanced.SetActiveLogic("appshoptransactionrestore");
                    break;
                case "btn_BackBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_shop");
                    ParentAdvanced.SetActiveLogic(back);
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                Btn("btn_BackBtn");
        }
    }
}
