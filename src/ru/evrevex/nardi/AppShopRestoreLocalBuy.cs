/*
 * Restores boards bought for coins. OnEnter posts "restore_local_buy" with only the player's id
 * and the game name. Response checks the reply kind and command, then applies the result: the
 * boards listed are marked owned, the balance is replaced and the ads flag is stored. It then
 * switches to the message logic, with "appshopready" next. A reply for another command is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Restore, second part: the backend's record of this player gives the boards owned, the
    /// balance and whether ads are off; its message is shown, then the shop.
    /// </summary>
    public class AppShopRestoreLocalBuy : NardiUnityLogicAdvanced
    {
        public AppShopRestoreLocalBuy()
        {
        }

        public override void OnEnter(params object[] args)
        {
            SendRestoreLocalBuyModel request = new SendRestoreLocalBuyModel { uuid = AfApi.UUID, game = Controller.nameGame };
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_shop",
                new Dictionary<string, object> { { "cmd", "restore_local_buy" }, { "data", JsonConvert.SerializeObject(request) } }, "POST");
        }

        public override void Response(params object[] args)
        {
            // Anything other than a JSON-RPC response goes straight to the "no answer" message.
            if ((string)args[0] != "response_jsonrpc")
            {
                ParentAdvanced.SetActiveLogic("appshopmessage", TextManager.GetString("The server did not answer"), "appshopready");
                return;
            }
            string data = (string)args[1];
            if (JsonConvert.DeserializeObject<CmdModel>(data).cmd != "restore_local_buy")
                return;
            RestoreLocalPurchaseModel reply = JsonConvert.DeserializeObject<RestoreLocalPurchaseModel>(data, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
            // Shop items whose id is in the reply are marked owned; items missing from the list
            // keep their current Owned value.
            foreach (ItemModel item in Controller.shop.Where(i => reply.items.Contains(i.ItemId)))
                item.Owned = true;
            Controller.Balance = reply.balance;
            // The flag is stored as 1 or 0 under "ads_disable", and Save writes it out at once
            // rather than waiting for exit.
            PlayerPrefs.SetInt("ads_disable", reply.ad ? 1 : 0);
            PlayerPrefs.Save();
            ParentAdvanced.SetActiveLogic("appshopmessage", reply.msg, "appshopready");
        }
    }
}
