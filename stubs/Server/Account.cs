// Stand-in for the backend's account part (not the real service): init binds what the game sends
// after a sign-in (auth type, account id, name, avatar URL) to the player of that uuid and answers
// the avatar URL; set_username renames the player; /avatar/ serves the blank picture the sign-in
// stand-ins give as every profile picture.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace NardiServer
{
    public static class Account
    {
        /// <summary>A blank 1x1 PNG.</summary>
        private static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");

        public static void Start()
        {
            Func<Dictionary<string, string>, object> init = Backend.Commands["init"];
            Backend.Commands["init"] = fields => Init(init, fields);
            Backend.Commands["set_username"] = SetUsername;

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Backend.Port + "/avatar/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    context.Response.ContentType = "image/png";
                    context.Response.OutputStream.Write(Picture, 0, Picture.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A signed-in player's account (acc_type other than 0) and a non-empty avatar URL are kept;
        /// the backend's own init answers, with the kept avatar URL added.
        /// </summary>
        private static object Init(Func<Dictionary<string, string>, object> init, Dictionary<string, string> fields)
        {
            Player player = Players.Get(fields["uuid"]);
            if (fields.GetValueOrDefault("acc_type", "0") != "0")
            {
                player.AccountType = int.Parse(fields["acc_type"]);
                player.AccountId = fields.GetValueOrDefault("acc_id", string.Empty);
            }
            if (fields.GetValueOrDefault("ava_url", string.Empty).Length > 0)
                player.AvatarUrl = fields["ava_url"];
            JObject reply = JObject.FromObject(init(fields));
            reply["ava_url"] = player.AvatarUrl;
            return reply;
        }

        private static object SetUsername(Dictionary<string, string> fields)
        {
            Player player = Players.Get(fields["uuid"]);
            player.Name = fields["username"];
            return new { status = "OK", cmd = "set_username", username = player.Name };
        }
    }
}
