using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Sends a paid purchase's receipt (args[0]) to the backend, which credits the pack's coins; the
    /// new balance is kept, and the message shown before the state args[1] (with the arguments
    /// after it).
    /// </summary>
    public class AppShopSendReceipt : NardiUnityLogicAdvanced
    {
        private object[] next;

        public AppShopSendReceipt()
        {
        }

        public override void OnEnter(params object[] args)
        {
            next = args.Skip(1).ToArray();
            SendReceiptModel request = new SendReceiptModel { uuid = AfApi.UUID, game = Controller.nameGame, receipt = (string)args[0] };
            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_shop",
                new Dictionary<string, object> { { "cmd", "send_receipt" }, { "data", JsonConvert.SerializeObject(request) } }, "POST");
        }

        public override void Response(params object[] args)
        {
            string text = TextManager.GetString("The server did not answer");
            if ((string)args[0] == "response_jsonrpc")
            {
                string data = (string)args[1];
                ReceiptModel reply = JsonConvert.DeserializeObject<ReceiptModel>(data, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Populate });
                if (reply.cmd != "send_receipt")
                    return;
                Controller.Balance = reply.balance;
                text = TextManager.GetString(reply.status == "OK" ? "Coins added" : "The receipt was refused");
            }
            ParentAdvanced.SetActiveLogic("appshopmessage", new object[] { text }.Concat(next).ToArray());
        }
    }
}
