/*
 * Starts a local CasinoServer, points GameSettings at it, and follows the TournamentManager
 * singleton through login, a score update and the end of the tournament. The server answers
 * asynchronously, so each expected state is awaited with SpinWait.SpinUntil and a timeout.
 */
using System;
using System.Threading;
using CasinoServer;
using RENNONEX.Core.Logic;
using RENNONEX.Core.Tournament;
using Xunit;

namespace PowerDiamonds.Tests
{
    /// <summary>
    /// Shares the PlayerAccount collection because logging in changes the account that the other
    /// tests in that collection use.
    /// </summary>
    [Collection("PlayerAccount")]
    public class TournamentTests
    {
        [Fact]
        public void TheStandingsFollowTheWinsAndTheEndGivesThePrizeOnce()
        {
            using (Server server = new Server(ServerFixture.FreeAddress(), TimeSpan.FromSeconds(3), TimeSpan.FromMinutes(1)))
            {
                server.Start();
                GameSettings.ServerAddress = server.Address;
                TournamentManager tournament = TournamentManager.Instance;
                int finished = 0;
                // Counts OnFinished calls; the handler is removed in finally so that the singleton
                // keeps no handler into later tests.
                EventHandler onFinished = (s, e) => finished++;
                tournament.OnFinished += onFinished;
                try
                {
                    // the login makes it enter the running tournament
                    AccountTests.LogIn("Tester");
                    Assert.True(SpinWait.SpinUntil(() => tournament.Entered && tournament.Player1Name == "Tester", 2000));

                    // With one player, a score of 500 must make that player rank 1 at index 0.
                    tournament.UpdateTournament(500);

                    Assert.True(SpinWait.SpinUntil(() => tournament.Player1Score == 500, 2000));
                    Assert.Equal(1, tournament.Rank);
                    Assert.Equal(0, tournament.UserIndex);
                    Assert.Equal(1, tournament.PlayerCount);
                    Assert.False(tournament.Finished);
                    Assert.Equal(0, finished);

                    Assert.True(SpinWait.SpinUntil(() => finished > 0, 5000));
                    // The wait gives the manager time for further polls of the finished
                    // tournament, so the count below shows the event fired only once.
                    Thread.Sleep(500); // more polls of the finished tournament
                    Assert.Equal(1, finished);
                    Assert.True(tournament.Finished);
                    Assert.True(tournament.Prize > 0);
                    // As the only player, the prize won must equal the first-place prize.
                    Assert.Equal(tournament.Prize1, tournament.Prize);
                }
                finally
                {
                    tournament.OnFinished -= onFinished;
                }
            }
        }
    }
}
