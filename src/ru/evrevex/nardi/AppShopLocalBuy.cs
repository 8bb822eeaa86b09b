/*
 * Buys a board for coins through the backend. OnEnter posts a "buy_local_item" request as a global
 * event. Response then checks that the reply is a JSON-RPC answer for this command, applies it and
 * switches to the message logic, passing "appshopready" to come next. A reply for another command
 * is ignored and the logic stays as it is.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// A board bought for coins (args[0]: its id): the backend takes the coins or refuses. A bought
    /// board is owned and chosen; the backend's message is shown, then the shop.
    /// </summary>
    public class AppShopLocalBuy : NardiUnityLogicAdvanced
    {
        public AppShopLocalBuy()
        {
        }

        public override void OnEnter(params object[] args)
        {
            // args[0] must be a string id; a missing argument or another type throws.
            BuyLocalItemModel request = new BuyLocalItemModel { uuid = AfApi.UUID, game = Controller.nameGame, productId = (string)args[0] };
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_shop",
                new Dictionary<string, object> { { "cmd", "buy_local_item" }, { "data", JsonConvert.SerializeObject(request) } }, "POST");
        }

        public override void Response(params object[] args)
        {
            // Any result other than "response_jsonrpc" counts as no answer, and the shop shows
            // that message.
            if ((string)args[0] != "response_jsonrpc")
            {
                ParentAdvanced.SetActiveLogic("appshopmessage", TextManager.GetString("The server did not answer"), "appshopready");
                return;
            }
            string data = (string)args[1];
            // The reply is parsed twice: first only for cmd, to filter it, then as the full model.
            if (JsonConvert.DeserializeObject<CmdModel>(data).cmd != "buy_local_item")
                return;
            // With DefaultValueHandling.Populate, members missing from the JSON get their declared
            // default values.
            LocalBuyModel reply = JsonConvert.DeserializeObject<LocalBuyModel>(data, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
            if (reply.status == "OK")
            {
                // List.Find gives null when no shop item has this id, and setting Owned then
                // throws.
                ItemModel item = Controller.shop.Find(i => i.ItemId == reply.item);
                item.Owned = true;
                Controller.ChooseBoard = item;
            }
            // The balance is taken from every reply, refused or not.
            Controller.Balance = reply.balance;
            ParentAdvanced.SetActiveLogic("appshopmessage", reply.msg, "appshopready");
        }
    }
}
