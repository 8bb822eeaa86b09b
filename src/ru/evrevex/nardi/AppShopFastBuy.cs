using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// The fast-buy panel for a stake the balance can't pay (args: the stake, the state to return
    /// to): it offers the store's first coin pack; Buy buys it, free coins asks for a video, Back and
    /// Escape return.
    /// </summary>
    public class AppShopFastBuy : NardiUnityLogicAdvanced
    {
        private float cost;
        private string back;
        private ItemModel pack;

        public AppShopFastBuy()
        {
        }

        public override void OnEnter(params object[] args)
        {
            cost = (float)args[0];
            back = (string)args[1];
            ItemCollection packs = new ItemCollection();
            ParentAdvanced.DoGlobalEvent(this, "on_init_unibill", packs);
            pack = packs[0];
            ParentAdvanced.DoGlobalEvent(this, "on_show_fastbuy", cost, Controller.Balance, pack.ItemName, pack.Price);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_BuyBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_fastbuy_item", pack.ItemId);
                    break;
                case "btn_GetFreeCoins":
                    ParentAdvanced.DoGlobalEvent(this, "on_show_adcolony");
                    break;
                case "btn_BackBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_fastbuy");
                    ParentAdvanced.SetActiveLogic(back);
                    break;
            }
        }

        /// <summary>
        /// A paid pack's receipt goes to the backend and then back; an unpaid one's message returns
        /// to this panel.
        /// </summary>
        public override void End(params object[] args)
        {
            object[] prms = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_purchased_item":
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_fastbuy");
                    ParentAdvanced.SetActiveLogic("appshopsendreceipt", prms[1], back);
                    break;
                case "end_purchase_failed":
                case "end_purchase_cancelled":
                    ParentAdvanced.SetActiveLogic("appshopmessage", prms[1], "appfastbuy", cost, back);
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
