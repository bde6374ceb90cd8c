// Stand-in for the game's casino server (www.gameserver.example/gamingapi4.php and gamingapi.php): answers the calls of
// the game's CasinoClient over HTTP on loopback and keeps the players and the tournaments in memory, by user id.
// A call is "?function=NAME&cmd=BASE64(a;b;c)" (apiLogPurchase2 posts BASE64(a;b;c;d) as its body); the reply is plain
// "Key=Value" lines, with "ErrorCode=n" (n > 0) when the call is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace CasinoServer
{
    public class Server : IDisposable
    {
        /// <summary>How long the game's free coins wait lasts (PlayerAccount.WaitInterval).</summary>
        private static readonly TimeSpan WaitInterval = TimeSpan.FromMinutes(240);

        private class User
        {
            public int No;
            public string Name;
            public int Credits = 2500;
            public DateTime Created = DateTime.Now;
            public DateTime WaitSince = DateTime.MinValue;
        }

        private class Entrant
        {
            public string UserID;
            public int Score;
        }

        private class Tournament
        {
            public string ID;
            public DateTime End;
            public List<Entrant> Entrants = new List<Entrant>();
        }

        private readonly object sync = new object();
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, Tournament> tournaments = new Dictionary<string, Tournament>();
        private readonly List<string> purchases = new List<string>();
        private readonly TimeSpan length;
        private readonly TimeSpan pause;
        private Tournament current;

        public string Address { get; private set; }

        /// <summary>
        /// A server at address (e.g. http://127.0.0.1:8080) whose tournaments last length, the next starting pause after one ends.
        /// </summary>
        public Server(string address, TimeSpan length, TimeSpan pause)
        {
            Address = address.TrimEnd('/');
            listener.Prefixes.Add(Address + "/");
            this.length = length;
            this.pause = pause;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>The credits kept for a user, -1 for one who never logged in.</summary>
        public int CreditsOf(string userID)
        {
            lock (sync)
            {
                User user;
                return users.TryGetValue(userID, out user) ? user.Credits : -1;
            }
        }

        /// <summary>The purchases logged (and refused) so far.</summary>
        public int PurchaseCount
        {
            get { lock (sync) return purchases.Count; }
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            List<string> reply = new List<string>();
            string function = "";
            string[] args = new string[0];
            try
            {
                string cmd = null;
                foreach (string part in context.Request.Url.Query.TrimStart('?').Split('&'))
                {
                    int i = part.IndexOf('=');
                    if (i < 0)
                        continue;
                    string value = Uri.UnescapeDataString(part.Substring(i + 1));
                    if (part.StartsWith("function="))
                        function = value;
                    else if (part.StartsWith("cmd="))
                        cmd = value;
                }
                if (function == "apiLogPurchase2")
                    cmd = new StreamReader(context.Request.InputStream).ReadToEnd();
                if (cmd != null)
                    args = Encoding.UTF8.GetString(Convert.FromBase64String(cmd)).Split(';');

                lock (sync)
                    Call(function, args, reply);
            }
            catch (Exception)
            {
                // an unknown user or a malformed call
                reply.Clear();
                Put(reply, "ErrorCode", 1);
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + function + "(" + string.Join(";", args) + ") -> " + reply[0]);

            byte[] data = Encoding.UTF8.GetBytes(string.Join("\n", reply) + "\n");
            try
            {
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the caller has gone (or HttpListener has answered it already)
            }
        }

        private void Call(string function, string[] args, List<string> reply)
        {
            switch (function)
            {
                case "apiLogin":
                    // userID; userName; culture
                    User user;
                    if (!users.TryGetValue(args[0], out user))
                    {
                        user = new User() { No = users.Count + 1 };
                        users[args[0]] = user;
                    }
                    user.Name = args[1];
                    TimeSpan wait = user.WaitSince + WaitInterval - DateTime.Now;
                    Put(reply, "ErrorCode", 0);
                    Put(reply, "PlayerNo", user.No);
                    Put(reply, "Username", user.Name);
                    Put(reply, "Credits", user.Credits);
                    Put(reply, "CreationDate", user.Created);
                    Put(reply, "NeedWait", wait > TimeSpan.Zero ? 1 : 0);
                    Put(reply, "WaitTime", wait > TimeSpan.Zero ? wait : TimeSpan.Zero);
                    Put(reply, "Purchase", 0);
                    break;
                case "apiUpdateCredits":
                    // userID; credits
                    users[args[0]].Credits = int.Parse(args[1]);
                    Put(reply, "ErrorCode", 0);
                    break;
                case "apiUpdateWait":
                    // userID; waitState
                    users[args[0]].WaitSince = (args[1] == "1") ? DateTime.Now : DateTime.MinValue;
                    Put(reply, "ErrorCode", 0);
                    break;
                case "apiLogPurchase2":
                    // userID; productID; appID; receipt: there is no store to check the receipt with
                    purchases.Add(string.Join(";", args));
                    Put(reply, "ErrorCode", 1);
                    break;
                case "apiGetTournamentInfo":
                case "apiEnterTournament":
                case "apiUpdateTournament":
                case "apiLeaveTournament":
                    // tournamentID; userID[; amount]
                    CallTournament(function, args, reply);
                    break;
                default:
                    Put(reply, "ErrorCode", 1);
                    break;
            }
        }

        /// <summary>
        /// The tournament asked for, or the one running now when it is unknown (or "").
        /// </summary>
        private Tournament FindTournament(string id)
        {
            Tournament tournament;
            if (tournaments.TryGetValue(id, out tournament))
                return tournament;

            if (current == null || DateTime.Now >= current.End + pause)
            {
                current = new Tournament() { ID = DateTime.Now.ToString("yyyyMMddHHmmssfff"), End = DateTime.Now + length };
                tournaments[current.ID] = current;
            }
            return current;
        }

        private void CallTournament(string function, string[] args, List<string> reply)
        {
            string userID = args[1];
            User user = users[userID];
            Tournament tournament = FindTournament(args[0]);
            Entrant entrant = tournament.Entrants.Find(e => e.UserID == userID);
            bool running = DateTime.Now < tournament.End;

            switch (function)
            {
                case "apiEnterTournament":
                    if (!running)
                    {
                        Put(reply, "ErrorCode", 2);
                        return;
                    }
                    if (entrant == null)
                        tournament.Entrants.Add(new Entrant() { UserID = userID });
                    break;
                case "apiUpdateTournament":
                    if (!running || entrant == null || tournament.ID != args[0])
                    {
                        Put(reply, "ErrorCode", 2);
                        return;
                    }
                    entrant.Score += int.Parse(args[2]);
                    break;
                case "apiLeaveTournament":
                    if (running)
                        tournament.Entrants.Remove(entrant);
                    break;
            }
            Put(reply, "ErrorCode", 0);
            PutStandings(tournament, userID, reply);
        }

        /// <summary>
        /// Time left, the user's rank, win pool and prizes (the pool grows with each entrant; ranks 1-3 win 50/30/20 %),
        /// the top four rows and a fifth: the 5th place, or the user's own row when lower.
        /// </summary>
        private void PutStandings(Tournament tournament, string userID, List<string> reply)
        {
            DateTime now = DateTime.Now;
            List<Entrant> ranking = tournament.Entrants.OrderByDescending(e => e.Score).ToList();
            int rank = ranking.FindIndex(e => e.UserID == userID) + 1;
            bool finished = now >= tournament.End;
            int winPool = 10000 + 1000 * ranking.Count;
            int[] prizes = new int[] { winPool / 2, winPool * 3 / 10, winPool / 5 };

            Put(reply, "TournamentID", tournament.ID);
            Put(reply, "TimeLeft", finished ? 0 : (int)Math.Ceiling((tournament.End - now).TotalSeconds));
            Put(reply, "Finished", finished);
            Put(reply, "Entered", rank > 0);
            Put(reply, "Rank", rank);
            Put(reply, "PlayerCount", ranking.Count);
            Put(reply, "WinPool", winPool);
            Put(reply, "Prize1", prizes[0]);
            Put(reply, "Prize2", prizes[1]);
            Put(reply, "Prize3", prizes[2]);
            Put(reply, "Prize", (finished && rank >= 1 && rank <= 3) ? prizes[rank - 1] : 0);
            for (int i = 0; i < 5; i++)
            {
                int index = (i == 4 && rank > 5) ? rank - 1 : i;
                Entrant entrant = index < ranking.Count ? ranking[index] : null;
                Put(reply, "Player" + (i + 1) + "Name", entrant != null ? users[entrant.UserID].Name : "");
                Put(reply, "Player" + (i + 1) + "Score", entrant != null ? entrant.Score : 0);
            }
            Put(reply, "Player5Rank", rank > 5 ? rank : 5);
            Put(reply, "UserIndex", rank == 0 ? -1 : Math.Min(rank, 5) - 1);
        }

        /// <summary>
        /// One reply line; a backslash escapes a line break ("\n", "\r") or itself.
        /// </summary>
        private static void Put(List<string> reply, string key, object value)
        {
            string text;
            if (value is bool)
                text = (bool)value ? "1" : "0";
            else if (value is DateTime)
                text = ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            else if (value is TimeSpan)
                text = ((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture);
            else
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            reply.Add(key + "=" + text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
        }
    }
}
