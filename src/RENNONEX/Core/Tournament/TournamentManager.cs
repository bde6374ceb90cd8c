/*
 * Runs the player's part in the server's tournament. Start creates a thread-pool timer whose Tick
 * asks for the standings at most every PollInterval and only while no such request is pending.
 * Net_ClientResponse handles all replies: it copies the standings under the sync lock, enters a
 * tournament the player has not joined, and raises OnFinished once per tournament id.
 * UpdateTournament sends collected wins while the player is entered and the tournament runs. The
 * timer thread, the replies and the game share the fields through sync.
 */
using System;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Net;

namespace RENNONEX.Core.Tournament
{
    /// <summary>
    /// Takes part in the casino server's running tournament for the logged-in player: enters it, sends each collected win,
    /// keeps the standings and tells (OnFinished) when the tournament's time is up, with the player's prize.
    /// </summary>
    public class TournamentManager
    {
        /// <summary>
        /// Created on the first Instance access.
        /// </summary>
        private static TournamentManager instance = null;

        /// <summary>How often the standings are asked for.</summary>
        internal static TimeSpan PollInterval = TimeSpan.FromSeconds(15);

        private readonly object sync = new object();
        private System.Threading.Timer timer;
        private string tournamentID;
        /// <summary>
        /// Id of the tournament OnFinished was last raised for. It stops a second event and marks
        /// late replies for that id.
        /// </summary>
        private string finishedID;
        /// <summary>
        /// Local clock time worked out from the server's TimeLeft seconds.
        /// </summary>
        private DateTime endTime = DateTime.MinValue;
        /// <summary>
        /// Earliest time Tick may ask for the standings again.
        /// </summary>
        private DateTime nextPoll = DateTime.MinValue;
        /// <summary>
        /// Set while an apiGetTournamentInfo request is pending, so Tick sends no second one.
        /// </summary>
        private bool polling = false;

        public bool Entered { get; private set; }
        public bool Finished { get; private set; }
        /// <summary>The player's prize in the last tournament that finished.</summary>
        public int Prize { get; private set; }
        public int Prize1 { get; private set; }
        public int Prize2 { get; private set; }
        public int Prize3 { get; private set; }
        public int WinPool { get; private set; }
        public int Rank { get; private set; }
        public int PlayerCount { get; private set; }
        /// <summary>The row (0..4) that shows the player, -1 when not entered.</summary>
        public int UserIndex { get; private set; } = -1;

        public string Player1Name { get; private set; } = "";
        public string Player2Name { get; private set; } = "";
        public string Player3Name { get; private set; } = "";
        public string Player4Name { get; private set; } = "";
        public string Player5Name { get; private set; } = "";
        public int Player1Score { get; private set; }
        public int Player2Score { get; private set; }
        public int Player3Score { get; private set; }
        public int Player4Score { get; private set; }
        public int Player5Score { get; private set; }
        /// <summary>The rank of the last row: the 5th, or the player's own when lower.</summary>
        public int Player5Rank { get; private set; }

        public event EventHandler OnFinished;

        public static TournamentManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new TournamentManager();
                return instance;
            }
        }

        public string FormattedTime
        {
            get
            {
                // No tournament is known before the first successful reply.
                if (tournamentID == null)
                    return "--:--";

                TimeSpan left = endTime - DateTime.Now;
                if (Finished || left < TimeSpan.Zero)
                    left = TimeSpan.Zero;
                // Hours are not capped, so 26 hours left shows "26:00:00". Four minutes and three
                // seconds show "04:03".
                if (left.TotalHours >= 1)
                    return ((int)left.TotalHours).ToString() + left.ToString(@"\:mm\:ss");
                return left.ToString(@"mm\:ss");
            }
        }

        /// <summary>
        /// Starts taking part (once the account is logged in).
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                // Further Start calls do nothing. The first tick comes at once, and later ones
                // every 250 ms, but nextPoll limits the actual requests.
                if (timer == null)
                    timer = new System.Threading.Timer(Tick, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(250));
            }
        }

        /// <summary>
        /// Adds a collected win to the player's score in the running tournament.
        /// </summary>
        public void UpdateTournament(int win)
        {
            string id;
            lock (sync)
            {
                // Wins of zero or less, or wins outside a running tournament the player entered,
                // are not sent.
                if (!Entered || Finished || win <= 0)
                    return;
                id = tournamentID;
            }
            // The request is sent outside the lock. Its reply also goes to Net_ClientResponse,
            // where the method name does not clear polling.
            CasinoClient.Client.ApiUpdateTournament(id, PlayerAccount.Instance.PlayerID, win, Net_ClientResponse);
        }

        private void Tick(object state)
        {
            PlayerAccount account = PlayerAccount.Instance;
            string id;
            lock (sync)
            {
                if (polling || !account.LoggedIn || DateTime.Now < nextPoll)
                    return;
                polling = true;
                // nextPoll moves forward before the request, so with the default interval the next
                // one goes out 15 s later at the earliest.
                nextPoll = DateTime.Now + PollInterval;
                // the entered tournament until it is over, then the one running now
                id = (Entered && !Finished) ? tournamentID : "";
            }
            // If the request cannot be sent, polling is cleared and a tick after nextPoll tries
            // again.
            if (!CasinoClient.Client.ApiGetTournamentInfo(id, account.PlayerID, Net_ClientResponse))
                polling = false;
        }

        private void Net_ClientResponse(CasinoClientResponse response)
        {
            // Only the info reply ends a poll. It is cleared before the success check, so a failed
            // reply does not block later polls.
            if (response.MethodName == "apiGetTournamentInfo")
                polling = false;
            if (!response.Succeeded)
                return;

            string id = response.AsString("TournamentID");
            bool entered = response.AsBoolean("Entered");
            bool finished = response.AsBoolean("Finished");
            bool finishedNow;
            lock (sync)
            {
                // a late reply from before the end changes nothing
                if (id == finishedID && !finished)
                    return;
                // True only for the first finished reply for the entered tournament. If the server
                // repeats that id as finished, id equals finishedID and nothing is raised again.
                finishedNow = finished && entered && Entered && id == tournamentID && id != finishedID;

                tournamentID = id;
                Entered = entered;
                Finished = finished;
                Rank = response.AsInteger("Rank");
                PlayerCount = response.AsInteger("PlayerCount");
                WinPool = response.AsInteger("WinPool");
                Prize1 = response.AsInteger("Prize1");
                Prize2 = response.AsInteger("Prize2");
                Prize3 = response.AsInteger("Prize3");
                // -1 when the reply has no row for the player.
                UserIndex = response.AsIntegerDef("UserIndex", -1);
                Player1Name = response.AsStringDef("Player1Name", "");
                Player2Name = response.AsStringDef("Player2Name", "");
                Player3Name = response.AsStringDef("Player3Name", "");
                Player4Name = response.AsStringDef("Player4Name", "");
                Player5Name = response.AsStringDef("Player5Name", "");
                Player1Score = response.AsInteger("Player1Score");
                Player2Score = response.AsInteger("Player2Score");
                Player3Score = response.AsInteger("Player3Score");
                Player4Score = response.AsInteger("Player4Score");
                Player5Score = response.AsInteger("Player5Score");
                Player5Rank = response.AsInteger("Player5Rank");

                // A missing TimeLeft reads as 0 and puts endTime at now.
                endTime = DateTime.Now + TimeSpan.FromSeconds(response.AsInteger("TimeLeft"));
                // For example, with 5 s left and a 15 s interval, the next poll comes at the end,
                // so the finish is seen without waiting the full interval.
                if (!finished && endTime < nextPoll)
                    nextPoll = endTime;

                if (finishedNow)
                {
                    finishedID = id;
                    // The prize is taken only from the reply that finishes the tournament for the
                    // player.
                    Prize = response.AsInteger("Prize");
                }
            }

            // Sent after the lock is released. The enter reply comes back through this method.
            if (!entered && !finished)
                CasinoClient.Client.ApiEnterTournament(id, PlayerAccount.Instance.PlayerID, Net_ClientResponse);

            // Raised outside the lock, on the thread that delivered the reply.
            if (finishedNow && OnFinished != null)
                OnFinished(this, EventArgs.Empty);
        }
    }
}
