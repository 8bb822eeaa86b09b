namespace ru.evrevex.nardi
{
    /// <summary>
    /// A coin pack bought from the store (args[0]: its product id): the receipt of a paid purchase
    /// goes to the backend; why a purchase failed or was cancelled is shown, then the shop.
    /// </summary>
    public class AppShopGlobalBuy : NardiUnityLogicAdvanced
    {
        public AppShopGlobalBuy()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_buy_item", args[0]);
        }

        public override void End(params object[] args)
        {
            object[] prms = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_purchased_item":
                    ParentAdvanced.SetActiveLogic("appshopsendreceipt", prms[1], "appshopready");
                    break;
                case "end_purchase_failed":
                case "end_purchase_cancelled":
                    ParentAdvanced.SetActiveLogic("appshopmessage", prms[1], "appshopready");
                    break;
            }
        }
    }
}
