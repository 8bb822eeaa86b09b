// Stand-in for the backend's shop (the HTTP backend's cmds buy_local_item, send_receipt,
// restore_receipts and restore_local_buy; Backend.cs dispatches them): not the real service. A board
// (the game's board list, Boards.txt) is paid from the player's balance and recorded; a store
// receipt credits its pack's coins once; restore answers what was recorded. Each request carries its
// model as JSON in the field "data".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NardiServer
{
    public static class Shop
    {
        /// <summary>The coins each of the store's packs gives.</summary>
        private static readonly Dictionary<string, int> Packs = new Dictionary<string, int>
        {
            { "coins.1000", 1000 },
            { "coins.5000", 5000 },
            { "coins.20000", 20000 },
        };

        public static void Start()
        {
            Backend.Commands["buy_local_item"] = BuyLocalItem;
            Backend.Commands["send_receipt"] = SendReceipt;
            Backend.Commands["restore_receipts"] = RestoreReceipts;
            Backend.Commands["restore_local_buy"] = RestoreLocalBuy;
        }

        /// <summary>
        /// productId names a board of the list; refused when it is owned already or the balance is
        /// short of its price.
        /// </summary>
        private static object BuyLocalItem(Dictionary<string, string> fields)
        {
            JObject data = JObject.Parse(fields["data"]);
            Player player = Players.Get((string)data["uuid"]);
            string id = (string)data["productId"];
            string[] board = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Boards.txt"))
                .Select(line => line.Split(';')).FirstOrDefault(b => b[0] == id);
            string status = "ERROR";
            string msg;
            if (board == null)
                msg = "No such board: " + id;
            else if (player.Items.Contains(id))
                msg = board[1] + " is yours already";
            else if (player.Balance < int.Parse(board[2]))
                msg = "Not enough coins: " + board[1] + " costs " + board[2] + ", your balance is " + player.Balance;
            else
            {
                player.Balance -= int.Parse(board[2]);
                player.Items.Add(id);
                status = "OK";
                msg = board[1] + " is yours";
            }
            return new { status, cmd = "buy_local_item", item = id, balance = player.Balance, msg };
        }

        private static object SendReceipt(Dictionary<string, string> fields)
        {
            JObject data = JObject.Parse(fields["data"]);
            Player player = Players.Get((string)data["uuid"]);
            string status = Credit(player, (string)data["receipt"]) ? "OK" : "ERROR";
            return new { status, cmd = "send_receipt", balance = player.Balance };
        }

        private static object RestoreReceipts(Dictionary<string, string> fields)
        {
            JObject data = JObject.Parse(fields["data"]);
            Player player = Players.Get((string)data["uuid"]);
            foreach (string receipt in data["receipts"].Values<string>())
                Credit(player, receipt);
            return new { status = "OK", cmd = "restore_receipts", balance = player.Balance };
        }

        /// <summary>
        /// The boards recorded, the balance, and ad: true once the player has paid the store (paid
        /// players see no ads).
        /// </summary>
        private static object RestoreLocalBuy(Dictionary<string, string> fields)
        {
            JObject data = JObject.Parse(fields["data"]);
            Player player = Players.Get((string)data["uuid"]);
            string msg = "Purchases restored: " + player.Items.Count + " boards";
            return new { status = "OK", cmd = "restore_local_buy", items = player.Items, balance = player.Balance, ad = player.Receipts.Count > 0, msg };
        }

        /// <summary>
        /// A receipt ("productId|orderId") credits its pack's coins the first time any player sends
        /// it; false when it names no pack.
        /// </summary>
        private static bool Credit(Player player, string receipt)
        {
            int coins;
            if (!Packs.TryGetValue(receipt.Split('|')[0], out coins))
                return false;
            if (!Players.Locked(all => all.Any(p => p.Receipts.Contains(receipt))))
            {
                player.Receipts.Add(receipt);
                player.Balance += coins;
            }
            return true;
        }
    }
}
