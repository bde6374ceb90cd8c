/*
 * Declares a client for a remote casino service covering random numbers, login, credits,
 * purchases, unlocked items, wait state, products, user IDs and tournaments. Each method returns a
 * bool and hands its result to an Action<CasinoClientResponse> callback.
 */
using System;


namespace RENNONEX.Core.Net
{
    public interface ICasinoClient
    {
        /// <summary>
        /// Takes a min and max range, a count num and a user number.
        /// </summary>
        bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response);

        bool ApiLogin(string userID, string userName, string culture, Action <CasinoClientResponse> response);
        bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response);
        bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        /// <summary>
        /// Has the same signature as ApiLogPurchase.
        /// </summary>
        bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response);
        bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response);
        bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response);
        bool ApiUpdateProducts(string userID, string products, Action<CasinoClientResponse> response);
        /// <summary>
        /// The only call that pairs an integer user number with a string user ID.
        /// </summary>
        bool ApiUpdateUserID(int userNo, string userID, Action<CasinoClientResponse> response);
        /// <summary>
        /// The tournament calls are all keyed by a tournament ID together with a user ID.
        /// </summary>
        bool ApiEnterTournament(string tournamentID, string userID, Action<CasinoClientResponse> response);
        bool ApiLeaveTournament(string tournamentID, string userID, Action<CasinoClientResponse> response);
        bool ApiGetTournamentInfo(string tournamentID, string userID, Action<CasinoClientResponse> response);
        bool ApiUpdateTournament(string tournamentID, string userID, int amount, Action<CasinoClientResponse> response);

    
    
    }
}
