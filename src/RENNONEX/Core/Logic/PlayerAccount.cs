/*
 * Holds the single player's state behind a lazily created singleton: name, IDs, credit balance
 * (Punktekonto), stake (Einsatz), wait timer and purchase flag. LoadFromIsolatedStorage restores
 * this state from a local file, and SaveToIsolatedStorage writes it back. The Net_ methods send
 * changes to the server through CasinoClient, and every response returns through
 * Net_ClientResponse, which merges login data, records failures and retries credit uploads.
 * UpdateState notifies listeners, saves, and pushes the credits to the server.
 */
using System;
using Microsoft.Xna.Framework;
using RENNONEX.Core.Info;
using RENNONEX.Core.Net;
using RENNONEX.Core.Serialization;
using RENNONEX.Core.Localization;
using RENNONEX.Core.Tournament;

namespace RENNONEX.Core.Logic
{
    public class PlayerAccount
    {
        public const string AppID = "APP_ID_PLACEHOLDER";

        private static PlayerAccount instance = null;

        private string playername = "Player";
        private TimeSpan waittime = TimeSpan.Zero;
        private TimeSpan timestamp = TimeSpan.Zero;
        private DateTime lastlogin = DateTime.MinValue;
        private DateTime offlineLogin = DateTime.MinValue;

        private bool loaded = false;
        private bool loginFailed = false;
        private bool creditsUpdateFailed = false;
        private bool enabled = false;
        private bool purchased = false;
        private bool offline = false;
        private bool skiplogin = false;

        private TimeSpan adInterval = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Countdown used by Net_UpdateCredits so that only every 60th non-forced call sends.
        /// </summary>
        private int updatecounter = 60;
        
        public TimeSpan WaitInterval = TimeSpan.FromMinutes(240);
        public string PlayerID;
        public int PlayerNo;
        public DateTime CreationDate;
        public bool LoggedIn = false;

        public int Punktekonto = 2500;
        public int Einsatz = 40;

        private static float rtp = 0.8658f;

        /// <summary>
        /// These static totals are saved and restored together with the account.
        /// </summary>
        public static float PayedTotal = 0;
        public static float WinTotal = 0;

        public PlayerAccount()
        {
            // The static rtp is overwritten each time an account is constructed. Random.Next
            // excludes its upper bound, so the value lies between 0.61 and 0.9199.
            rtp = new Random().Next(6100, 9200) / 10000f;
        }

        public string PlayerName
        {
            get { return playername; }
            set
            {
                if (playername != value)
                {
                    playername = value;
                }
                
            }
        }

        public bool InternetIsNeeded
        {
            get
            {
                // True only in trial mode while the device reports no network.
                if (Trial && !DeviceInfo.IsOnline)
                {
                    return true;
                }
                return false;
            }
        }
        

        public static float RTP
        {
            // This is the ratio of the stored totals, not the rtp field. With WinTotal 866 and
            // PayedTotal 1000 it gives 0.866.
            get { return WinTotal / PayedTotal; }
        }

        public static bool CheckRTP
        {
            get { return true; }
        }

        public bool Trial = true;

        

        public static event EventHandler OnUpdateState;

        public bool Enabled
        {
            get { return enabled; }
        }

        /// <summary>
        /// Every value goes into one container under a fixed key. The keys must stay the same as
        /// those read in LoadFromIsolatedStorage, or saved data will not be found.
        /// </summary>
        public void SaveToIsolatedStorage()
        {
            PersistentContainer store = new PersistentContainer();
            store.AsString("playername", PlayerName);
            store.AsString("playerid", PlayerID);
            store.AsInteger("punkte", Punktekonto);
            store.AsInteger("einsatz", Einsatz);
            store.AsBoolean("music", GameSettings.MusicOn);
            store.AsBoolean("sound", GameSettings.SoundOn);
            store.AsBoolean("loginfailed", loginFailed);
            store.AsBoolean("creditsupdatefailed", creditsUpdateFailed);
            store.AsDateTime("creationdate", CreationDate);
            store.AsInteger("playerno", PlayerNo);
            store.AsTimeSpan("waittime", waittime);
            store.AsBoolean("purchased", purchased);
            store.AsFloat("payedtotal", PayedTotal);
            store.AsFloat("wintotal", WinTotal);
            store.AsBoolean("offline", loginFailed);
            store.SaveToFile("powersevens.dat");
        }

        /// <summary>
        /// The loaded flag makes this run once per instance. Defaults are set first. If the file
        /// exists but a key is missing, credits default to 1000 instead of 2500. If there is no
        /// file, only CreationDate is set to now.
        /// </summary>
        public void LoadFromIsolatedStorage()
        {
            if (loaded) { return; }

            Punktekonto = 2500;
            PlayerID = DeviceInfo.ANID;
            PlayerName = "Player";

            PersistentContainer store = new PersistentContainer();
            if (store.LoadFromFile("powersevens.dat"))
            {
                PlayerName = store.AsStringDef("playername", "Player");
                PlayerID = store.AsStringDef("playerid", DeviceInfo.ANID);
                Punktekonto = store.AsIntegerDef("punkte", 1000);
                // The stake has a floor of 40, so a stored stake of 20 loads as 40.
                Einsatz = Math.Max(store.AsIntegerDef("einsatz", 40),40);
                loginFailed = store.AsBooleanDef("loginfailed", false);
                creditsUpdateFailed = store.AsBooleanDef("creditsupdatefailed", false);
                CreationDate = store.AsDateTimeDef("creationdate", DateTime.MinValue);
                PlayerNo = store.AsInteger("playerno");
                waittime = store.AsTimeSpanDef("waittime", TimeSpan.MinValue);
                purchased = store.AsBooleanDef("purchased", false);
                PayedTotal = store.AsFloatDef("payedtotal", 0f);
                WinTotal = store.AsFloatDef("wintotal", 0f);
                offline = store.AsBooleanDef("offline", false);
                GameSettings.MusicOn = store.AsBooleanDef("music", true);
                GameSettings.SoundOn = store.AsBooleanDef("sound", true);
           }
           else
           {
                CreationDate = DateTime.Now;
           }

            loaded = true;
        }

        /// <summary>
        /// Subtracts the wall-clock time since the previous call from waittime. The first call,
        /// while timestamp is zero, only records the time. For example, two calls 10 minutes apart
        /// reduce a 240-minute wait to 230 minutes.
        /// </summary>
        public void UpdateTimestamp()
        {
            if (timestamp > TimeSpan.Zero)
            {
                waittime -= TimeSpan.FromTicks(DateTime.Now.Ticks) - timestamp;
            }
            timestamp = TimeSpan.FromTicks(DateTime.Now.Ticks);
        }

        public static PlayerAccount Instance
        {
            get
            {
                if (instance == null)
                    instance = new PlayerAccount();
                return instance;
            }
        }

        /// <summary>
        /// The next access to Instance creates a fresh account that has not loaded from storage.
        /// </summary>
        public static void ReleaseInstance()
        {
            if (instance != null)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Listeners are notified first, then the state is saved, then the credits are uploaded
        /// with force so the 60-call countdown is bypassed.
        /// </summary>
        public static void UpdateState()
        {
            if (OnUpdateState != null)
            {
                OnUpdateState(PlayerAccount.Instance, EventArgs.Empty);
            }
            PlayerAccount.Instance.SaveToIsolatedStorage();
            PlayerAccount.Instance.Net_UpdateCredits(true);
        }

        public void Ad_Stop()
        {
        }

        public void Ad_Resume()
        {
        }

        /// <summary>
        /// This acts on Instance, not on this object. It starts a full wait interval on the server
        /// before crediting the coins and uploading the new balance.
        /// </summary>
        public void CollectFreeCoins(int value)
        {
            Instance.Net_UpdateWait(1);
            Instance.Punktekonto += value;
            Instance.Net_UpdateCredits(true);
        }

        public void Net_Login()
        {
            ICasinoClient client = CasinoClient.Client;
            // When skiplogin is set, the stored PlayerNo is linked to the current device ID.
            // Otherwise a normal login sends the ID, the name and the language code.
            if (skiplogin)
                client.ApiUpdateUserID(PlayerNo, DeviceInfo.ANID, Net_ClientResponse);
            else
                client.ApiLogin(PlayerID, PlayerName, MultiLanguageSupport.CurrentCultureName, Net_ClientResponse);
        }

        /// <summary>
        /// Without force, the counter is decremented and the call returns until it reaches 0. So
        /// the 60th non-forced call resets the counter to 60 and sends.
        /// </summary>
        public void Net_UpdateCredits(bool force)
        {
            if (!force)
            {
                updatecounter--;
                if (updatecounter <= 0)
                {
                    updatecounter = 60;
                }
                else
                {
                    return;
                }
            }

            T_Net_UpdateCredits(null);
        }

        private void T_Net_UpdateCredits(object state)
        {
            CasinoClient.Client.ApiUpdateCredits(PlayerID, Punktekonto, Net_ClientResponse);
        }

        public void Net_LogPurchase(string productID, string receipt)
        {
            CasinoClient.Client.ApiLogPurchase2(PlayerID, productID, AppID, receipt, Net_ClientResponse);
            // The flag is set as soon as the request starts, before any server response.
            purchased = true;
        }

        /// <summary>
        /// A waitState of 0 clears the local wait. Any other value restarts the full WaitInterval.
        /// The server is told the state either way.
        /// </summary>
        public void Net_UpdateWait(int waitState)
        {
            if (waitState == 0)
                waittime = TimeSpan.Zero;
            else
                waittime = WaitInterval;
            CasinoClient.Client.ApiUpdateWait(PlayerID, waitState, Net_ClientResponse);
        }

        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Handles every server reply, choosing the action by method name. Replies for methods
        /// other than login and credit update reach only the retry check at the end.
        /// </summary>
        protected void Net_ClientResponse(CasinoClientResponse response)
        {
            switch (response.MethodName)
            {
                case "apiLogin":
                    if (response.ErrorCode == 0)
                    {
                        
                        timestamp = TimeSpan.Zero;

                        PlayerNo = response.AsInteger("PlayerNo");
                        playername = response.AsString("Username");
                        CreationDate = response.AsDateTime("CreationDate");

                        // Server credits, wait state and purchase flag are accepted only when the
                        // last session was online and no failed login is newer than the last
                        // successful one. Otherwise the local balance is pushed to the server.
                        if (!offline && lastlogin >= offlineLogin)
                        {
                            // If the previous upload failed, the local balance is newer and is
                            // kept.
                            if (!creditsUpdateFailed)
                            {
                                Punktekonto = response.AsInteger("Credits");
                            }
                            int needWait = response.AsInteger("NeedWait");
                            if (needWait == 1)
                            {
                                waittime = response.AsTimeSpan("WaitTime");
                            }
                            else
                            {
                                Net_UpdateWait(0);
                            }
                            if (!purchased)
                            {
                                purchased = response.AsInteger("Purchase") > 0;
                            }
                        }
                        else
                        {
                            Net_UpdateCredits(true);
                        }
                        lastlogin = DateTime.Now;
                        loginFailed = false;
                        offline = false;
                        LoggedIn = true;
                        TournamentManager.Instance.Start();
                        
                    }
                    else
                    {
                        // A failed login starts offline mode: the time is recorded so the next
                        // successful login pushes local credits instead of taking the server's,
                        // and the wait timer starts counting locally.
                        loginFailed = true;
                        offlineLogin = DateTime.Now;
                        UpdateTimestamp();

                    }
                    // The account is enabled and saved after every login reply, whether it
                    // succeeded or failed.
                    enabled = true;
                    SaveToIsolatedStorage();
                    break;
                case "apiUpdateCredits":
                    // A negative error code marks the upload as failed.
                    creditsUpdateFailed = (response.errorCode < 0);
                    break;
            }

            // Any successful reply while an upload is marked as failed triggers a forced upload.
            // The upload's own successful reply clears the flag, which ends the retries.
            if (response.ErrorCode == 0 && creditsUpdateFailed)
            {
                Net_UpdateCredits(true);
            }

        }
    }
}
