/*
 * Runs the first step of restore. OnEnter raises "on_restore_items". End then gets the store's
 * result and either sends the receipts to the backend or, when there are none or the store failed,
 * goes straight to the local-buy restore. Response applies the backend's balance and then
 * continues to that same step. Every path except a missing answer ends in appshoprestorelocalbuy.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Restore, first part: the store's receipts of this player go to the backend (which credits the
    /// ones it has not seen), then the boards bought for coins are restored (appshoprestorelocalbuy).
    /// </summary>
    public class AppShopTransactionsRestore : NardiUnityLogicAdvanced
    {
        public AppShopTransactionsRestore()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_restore_items");
        }

        public override void End(params object[] args)
        {
            // args[1] is cast with "as", so a value that is not an object[] gives null, and
            // prms[0] then throws in the success case.
            object[] prms = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_restored_items_ok":
                    // Receipts are replaced, not merged, so a restore keeps only this result's
                    // receipts.
                    Controller.receipts.Clear();
                    Controller.receipts.AddRange((string[])prms[0]);
                    // With no receipts the backend call is skipped and restore goes on at once.
                    if (Controller.receipts.Count == 0)
                    {
                        ParentAdvanced.SetActiveLogic("appshoprestorelocalbuy");
                        break;
                    }
                    SendRestoreReceiptsModel request = new SendRestoreReceiptsModel { uuid = AfApi.UUID, game = Controller.nameGame, receipts = Controller.receipts.ToArray() };
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_shop",
                        new Dictionary<string, object> { { "cmd", "restore_receipts" }, { "data", JsonConvert.SerializeObject(request) } }, "POST");
                    break;
                case "end_restored_items_fail":
                    // A failed store restore does not stop the process; the coin-bought boards are
                    // still restored.
                    ParentAdvanced.SetActiveLogic("appshoprestorelocalbuy");
                    break;
            }
        }

        public override void Response(params object[] args)
        {
            if ((string)args[0] != "response_jsonrpc")
            {
                ParentAdvanced.SetActiveLogic("appshopmessage", TextManager.GetString("The server did not answer"), "appshopready");
                return;
            }
            // Unlike the other shop logics, the reply is parsed once, straight into ReceiptModel,
            // and the command is checked on that model.
            ReceiptModel reply = JsonConvert.DeserializeObject<ReceiptModel>((string)args[1], new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
            if (reply.cmd != "restore_receipts")
                return;
            // The backend's balance replaces the local one before the second step starts.
            Controller.Balance = reply.balance;
            ParentAdvanced.SetActiveLogic("appshoprestorelocalbuy");
        }
    }
}
