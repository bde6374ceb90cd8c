/*
 * Tests the player account's login, credit sync, local save and store purchase against a Server on
 * a loopback port. Every class in the "PlayerAccount" collection shares that one server. Each test
 * begins with LogIn, which replaces the account singleton with a fresh one and waits until the
 * login reply has unlocked it. Tests that point GameSettings.ServerAddress at an unused port show
 * what the game does when nothing answers. The constructor points the address back at the shared
 * server before every test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Billing;
using CasinoServer;
using Microsoft.Xna.Framework.GamerServices;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Store;
using RENNONEX.Core.Tournament;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port. The account, the server setting and the tournament are one per
    /// program, so the tests using them run one after another.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Started once in the constructor and disposed with the fixture; the tests read its
        /// Address, CreditsOf and PurchaseCount.
        /// </summary>
        public Server Server;

        public ServerFixture()
        {
            // Set before the server starts, so tournament polling runs every 100 ms for the whole
            // collection.
            TournamentManager.PollInterval = TimeSpan.FromMilliseconds(100);
            Server = new Server(FreeAddress(), TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(1));
            Server.Start();
        }

        public static string FreeAddress()
        {
            // Binding to port 0 lets the operating system choose an unused port. The listener is
            // stopped at once, so the port is free again, either for the server or as an address
            // where nothing listens.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// Binds ServerFixture to the collection name, so every class marked
    /// [Collection("PlayerAccount")] gets the same instance, and xUnit runs the classes of one
    /// collection one after another.
    /// </summary>
    [CollectionDefinition("PlayerAccount")]
    public class PlayerAccountCollection : ICollectionFixture<ServerFixture>
    {
    }

    [Collection("PlayerAccount")]
    public class AccountTests
    {
        Server server;

        public AccountTests(ServerFixture fixture)
        {
            server = fixture.Server;
            // Reset for every test because xUnit builds a new class instance per test, and an
            // earlier test may have left the static address on an empty port.
            GameSettings.ServerAddress = server.Address;
        }

        /// <summary>
        /// A new player's account, as the game starts it: locked until the login reply has come.
        /// </summary>
        internal static PlayerAccount LogIn(string name = "Player")
        {
            // Drops the singleton so that Instance builds a new account rather than handing back
            // the one an earlier test left.
            PlayerAccount.ReleaseInstance();
            PlayerAccount account = PlayerAccount.Instance;
            account.PlayerID = Guid.NewGuid().ToString();
            account.PlayerName = name;
            // Starting at 1 lets the tests tell whether the login reply replaced the credits with
            // the server's value or left them alone.
            account.Punktekonto = 1;
            // The account must still be locked at this point, before the login request has been
            // sent.
            Assert.False(account.Enabled);
            account.Net_Login();
            // The reply arrives on another thread, so this polls for up to 5 seconds; a failed
            // login also unlocks the account.
            Assert.True(SpinWait.SpinUntil(() => account.Enabled, 5000));
            Thread.Sleep(200); // the reply saves the account right after unlocking it
            return account;
        }

        [Fact]
        public void LoginAtTheServerUnlocksTheGameWithTheServersCredits()
        {
            PlayerAccount account = LogIn();

            Assert.True(account.LoggedIn);
            Assert.True(account.PlayerNo > 0);
            // The server's credits replace the local value of 1.
            Assert.Equal(server.CreditsOf(account.PlayerID), account.Punktekonto);
            Assert.True(account.Trial);
        }

        [Fact]
        public void WithoutTheServerTheLoginFailsAndStillUnlocks()
        {
            // An address where nothing listens, so the login request fails.
            GameSettings.ServerAddress = ServerFixture.FreeAddress();

            PlayerAccount account = LogIn();

            Assert.False(account.LoggedIn);
            // With no reply, the local Punktekonto of 1 is kept.
            Assert.Equal(1, account.Punktekonto);
        }

        [Fact]
        public void CreditsBetAndSettingsComeBackOnTheNextStart()
        {
            PlayerAccount account = LogIn();
            account.Punktekonto = 1234;
            account.Einsatz = 80;
            // The sound and music settings are saved along with the account; switching them back
            // on afterwards lets the load show that it restores them.
            GameSettings.SoundOn = false;
            GameSettings.MusicOn = false;
            account.SaveToIsolatedStorage();

            GameSettings.SoundOn = true;
            GameSettings.MusicOn = true;
            // Mimics the next program start: a new instance reads what the old one saved.
            PlayerAccount.ReleaseInstance();
            PlayerAccount next = PlayerAccount.Instance;
            next.LoadFromIsolatedStorage();

            Assert.Equal(account.PlayerID, next.PlayerID);
            Assert.Equal(1234, next.Punktekonto);
            Assert.Equal(80, next.Einsatz);
            Assert.False(GameSettings.SoundOn);
            Assert.False(GameSettings.MusicOn);
            // Switched back on because GameSettings is static and later tests would otherwise run
            // with sound and music off.
            GameSettings.SoundOn = true;
            GameSettings.MusicOn = true;
        }

        [Fact]
        public void AFailedCreditsUpdateIsSentAgainWithTheNextReply()
        {
            PlayerAccount account = LogIn();
            // Switched to a dead address only after the login, so that only the credits update
            // fails.
            GameSettings.ServerAddress = ServerFixture.FreeAddress();
            account.Punktekonto = 777;
            account.Net_UpdateCredits(true);
            // Reads the private flag by reflection and waits until the failed update has been
            // recorded.
            FieldInfo failed = typeof(PlayerAccount).GetField("creditsUpdateFailed", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(SpinWait.SpinUntil(() => (bool)failed.GetValue(account), 5000));

            GameSettings.ServerAddress = server.Address;
            // Triggers another request to the working server; the test expects the pending 777 to
            // travel with its reply.
            account.Net_UpdateWait(0);

            Assert.True(SpinWait.SpinUntil(() => server.CreditsOf(account.PlayerID) == 777, 5000));
        }

        [Fact]
        public void TheFullVersionPurchaseEndsUnpaidAndTheGameStaysInTrial()
        {
            PlayerAccount account = LogIn();
            bool purchased = false;
            EventHandler<PurchasedEventArgs> onPurchased = (s, e) => purchased = true;
            // The handler goes on a static event and is removed before the assertions, so a
            // failing assertion cannot leave it attached for later tests.
            StoreManager.OnPurchased += onPurchased;

            StoreManager.PurchaseFullversion();

            StoreManager.OnPurchased -= onPurchased;
            Assert.False(purchased);
            Assert.True(account.Trial);
            // Guide.IsTrialMode is expected to agree with the account's Trial flag.
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void APaidPurchaseIsLoggedAtTheServerAndEndsTheTrial()
        {
            PlayerAccount account = LogIn();
            bool purchased = false;
            EventHandler<PurchasedEventArgs> onPurchased = (s, e) => purchased = true;
            StoreManager.OnPurchased += onPurchased;
            // The count is taken before the purchase, so the check needs only one more entry,
            // whatever earlier tests logged.
            int logged = server.PurchaseCount;
            // Makes BillingService answer purchases as paid; it is switched back right after the
            // purchase, so other tests still see unpaid purchases.
            BillingService.AnswerPaid(true);

            StoreManager.PurchaseFullversion();

            BillingService.AnswerPaid(false);
            StoreManager.OnPurchased -= onPurchased;
            Assert.True(purchased);
            Assert.False(account.Trial);
            // The purchase reaches the server asynchronously, hence the wait instead of a direct
            // comparison.
            Assert.True(SpinWait.SpinUntil(() => server.PurchaseCount == logged + 1, 5000));
        }
    }
}
