// Stand-in for the game's HTTP backend (the AfApi component's requests): not the real service. It
// answers each cmd from the players it keeps (Players.cs) and the fields it was sent, over HTTP on
// 127.0.0.1. GET requests carry their fields in the query, POST requests as a form.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace NardiServer
{
    public static class Backend
    {
        public static int Port = 4540;

        /// <summary>
        /// The daily bonus by level (the count of consecutive days the player started the game);
        /// from the last level on, each day gives the last amount. None gives no daily bonus.
        /// </summary>
        public static int[] DailyBonus = { 100, 200, 300, 400, 500 };

        /// <summary>
        /// One handler per request kind (the request's cmd field): it gets the request's fields and
        /// returns the reply, which is sent as JSON.
        /// </summary>
        public static readonly Dictionary<string, Func<Dictionary<string, string>, object>> Commands =
            new Dictionary<string, Func<Dictionary<string, string>, object>>
            {
                { "init", Init },
                { "get_statistic", GetStatistic },
                { "set_statistic", SetStatistic },
                { "get_around", GetAround },
            };

        public static void Start()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Answer(HttpListenerContext context)
        {
            NameValueCollection query = context.Request.QueryString;
            if (context.Request.HttpMethod == "POST")
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                    query = HttpUtility.ParseQueryString(reader.ReadToEnd());
            Dictionary<string, string> fields = query.AllKeys.Where(k => k != null).ToDictionary(k => k, k => query[k]);
            // A request with no cmd field names it by its path (the ad network's report).
            string cmd = fields.GetValueOrDefault("cmd", context.Request.Url.AbsolutePath.Trim('/'));
            Func<Dictionary<string, string>, object> handler;
            object reply;
            if (Commands.TryGetValue(cmd, out handler))
            {
                reply = Players.Locked(all => handler(fields));
            }
            else
            {
                context.Response.StatusCode = 400;
                reply = new { status = "ERROR", cmd = cmd, error = "unknown cmd" };
            }
            string body = JsonConvert.SerializeObject(reply);
            Console.WriteLine("backend <- " + string.Join("&", fields.Select(f => f.Key + "=" + f.Value)));
            Console.WriteLine("backend -> " + body);
            byte[] data = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The player of that uuid, keeping the name the game sends; the reply carries the stored
        /// name and balance. The day's first init credits the daily bonus, its level one more than
        /// yesterday's or 1, and the reply says so.
        /// </summary>
        private static object Init(Dictionary<string, string> fields)
        {
            Player player = Players.Get(fields["uuid"]);
            string username = fields.GetValueOrDefault("username", string.Empty);
            if (username.Length > 0)
                player.Name = username;
            bool bonus = DailyBonus.Length > 0 && player.BonusDay != DateTime.Today;
            if (bonus)
            {
                player.BonusLevel = player.BonusDay == DateTime.Today.AddDays(-1) ? Math.Min(player.BonusLevel + 1, DailyBonus.Length) : 1;
                player.BonusDay = DateTime.Today;
                player.Balance += DailyBonus[player.BonusLevel - 1];
                Console.WriteLine("backend: daily bonus of level " + player.BonusLevel + " (" + DailyBonus[player.BonusLevel - 1] + " coins) to " + player.Uuid);
            }
            return new { status = "OK", cmd = "init", username = player.Name, balance = player.Balance, daily_bonus = bonus, daily_bonus_level = player.BonusLevel };
        }

        /// <summary>
        /// The counters last sent by set_statistic; none yet for a player that never sent them.
        /// </summary>
        private static object GetStatistic(Dictionary<string, string> fields)
        {
            return new { status = "OK", cmd = "get_statistic", values = new Dictionary<string, int>(Players.Get(fields["uuid"]).Statistics) };
        }

        /// <summary>
        /// values = "game:10,score:250,win:6,..."; each counter replaces the stored one.
        /// </summary>
        private static object SetStatistic(Dictionary<string, string> fields)
        {
            Player player = Players.Get(fields["uuid"]);
            foreach (string pair in fields["values"].Split(','))
            {
                string[] parts = pair.Split(':');
                player.Statistics[parts[0]] = int.Parse(parts[1]);
            }
            return new { status = "OK", cmd = "set_statistic" };
        }

        /// <summary>
        /// The named players with a score, best first: the first count of them (top), and count of
        /// them around the asking player (scores); the asking player's own row when it is ranked.
        /// </summary>
        private static object GetAround(Dictionary<string, string> fields)
        {
            int count = int.Parse(fields["count"]);
            var ranked = Players.Locked(all => all.Where(p => p.Name.Length > 0 && p.Statistics.ContainsKey("score")).ToList())
                .OrderByDescending(p => p.Statistics["score"])
                .Select((p, i) => new { username = p.Name, score = p.Statistics["score"], rank = i + 1, uuid = p.Uuid })
                .ToList();
            int own = ranked.FindIndex(r => r.uuid == fields["uuid"]);
            int start = Math.Max(0, Math.Min((own < 0 ? ranked.Count : own) - count / 2, ranked.Count - count));
            return new
            {
                status = "OK",
                cmd = "get_around",
                player = own < 0 ? null : Row(ranked[own].username, ranked[own].score, ranked[own].rank),
                top = ranked.Take(count).Select(r => Row(r.username, r.score, r.rank)),
                scores = ranked.Skip(start).Take(count).Select(r => Row(r.username, r.score, r.rank)),
            };
        }

        private static object Row(string username, int score, int rank)
        {
            return new { username, score, rank };
        }
    }
}
