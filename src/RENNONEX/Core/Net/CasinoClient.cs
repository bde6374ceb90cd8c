/*
 * Provides a singleton HTTP client for the game server API. Most Api methods join their arguments
 * with semicolons, encrypt the result with SecurityHelper and pass it as a single cmd query
 * parameter on a URL built from GameSettings.ServerAddress. Each then starts an asynchronous POST
 * whose handler receives a CasinoClientState holding the request, the caller's callback and the
 * method name; PlayerAccount later dispatches on that name. A true return only means the request
 * was started, and the result arrives later through the callback. ApiLogPurchase2 instead posts a
 * Base64 body through ProcessRequestStream, and QueryRandom asks an external random-number
 * service.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using RENNONEX.Core.Logic;

namespace RENNONEX.Core.Net
{
    public partial class CasinoClient : ICasinoClient
    {
        private static CasinoClient instance;

        /// <summary>
        /// Created on first access and shared by all callers through the ICasinoClient interface.
        /// </summary>
        public static ICasinoClient Client
        {
            get
            {
                if (instance == null)
                    instance = new CasinoClient();
                return instance;
            }
        }

        /// <summary>
        /// Joins the values in array order. For example, {"id", "Player", "de"} gives
        /// "id;Player;de", and an empty array gives "". Values are not escaped, so a semicolon
        /// inside a value reads as an extra field.
        /// </summary>
        protected string CreateCommand(string[] values)
        {
            string result = "";
            for (int i = values.GetLowerBound(0); i <= values.GetUpperBound(0); i++)
            {
                result += values[i];
                if (i < values.GetUpperBound(0))
                {
                    result += ";";
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the name and value arrays have different bounds, and callers check for
        /// that. With method "apiLogin" and cmd value X, the result is ServerAddress +
        /// "/gamingapi4.php?function=apiLogin&amp;cmd=X". The Uri constructor throws on a malformed
        /// address, and the callers' catch blocks turn that into false.
        /// </summary>
        protected Uri CreateMethodUri(string method, string[] names, string[] values)
        {
            if (names.GetLowerBound(0) != values.GetLowerBound(0) || names.GetUpperBound(0) != values.GetUpperBound(0))
                return null;

            string localpath = GameSettings.ServerAddress + "/gamingapi4.php?function=" + method;
            for (int i = names.GetLowerBound(0); i <= names.GetUpperBound(0); i++)
            {
                localpath = localpath + "&" + names[i] + "=" + values[i];
            }
            return new Uri(localpath);
        }

        /// <summary>
        /// A generic form that passes the caller's own callback and state directly to
        /// BeginGetResponse. Any exception while building or starting the request gives false.
        /// </summary>
        protected bool ExecuteMethod(string method, string[] names, string[] values, AsyncCallback callback, object state)
        {
            try
            {
                Uri uri = CreateMethodUri(method, names, values);
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    request.BeginGetResponse(callback, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the user ID, name and language code. Encryption runs before the try block, so an
        /// exception from SecurityHelper.Encrypt reaches the caller instead of giving false.
        /// </summary>
        public bool ApiLogin(string userID, string userName, string culture, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userID, userName, culture });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiLogin", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiLogin";
                    // Login replies go to their own handler, not to ProcessDefaultResponse.
                    request.BeginGetResponse(ProcessApiLoginResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads the credit balance as text after the user ID. PlayerAccount reads the reply
        /// under the method name "apiUpdateCredits".
        /// </summary>
        public bool ApiUpdateCredits(string userID, int credits, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userID, credits.ToString() });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateCredits", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiUpdateCredits";
                    request.BeginGetResponse(ProcessDefaultResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The command holds the user, product and app IDs.
        /// </summary>
        public bool ApiLogPurchase(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userID, productID, appID });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiLogPurchase", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiLogPurchase";
                    request.BeginGetResponse(ProcessDefaultResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Uses a different endpoint and leaves the URL without parameters. The command, including
        /// the receipt, is sent unencrypted as Base64 in the request body. Writing the body is
        /// asynchronous: BeginGetRequestStream leads to ProcessRequestStream, which then requests
        /// the response.
        /// </summary>
        public bool ApiLogPurchase2(string userID, string productID, string appID, string receipt, Action<CasinoClientResponse> response)
        {
            string command = CreateCommand(new string[] { userID, productID, appID, receipt });
            try
            {
                Uri uri = new Uri(GameSettings.ServerAddress + "/gamingapi.php?function=apiLogPurchase2");
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiLogPurchase2";

                    // The Base64 text is later turned into UTF-8 bytes in ProcessRequestStream.
                    // Since Base64 is plain ASCII, the body is exactly this string.
                    string data = Convert.ToBase64String(Encoding.UTF8.GetBytes(command));
                    request.BeginGetRequestStream(ProcessRequestStream, new PostRequestObject(request, state, data));

                    return true;
                }
                return false;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the unlocked string unchanged as the second command field.
        /// </summary>
        public bool ApiUpdateUnlocked(string userID, string unlocked, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userID, unlocked });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateUnlocked", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiUpdateUnlocked";
                    request.BeginGetResponse(ProcessDefaultResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the products string unchanged as the second command field.
        /// </summary>
        public bool ApiUpdateProducts(string userID, string products, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userID, products });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateProducts", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiUpdateProducts";
                    request.BeginGetResponse(ProcessDefaultResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Links a player number to a new device ID. The number goes first in the command, unlike
        /// the other calls, which start with the user ID.
        /// </summary>
        public bool ApiUpdateUserID(int userNo, string userID, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userNo.ToString(), userID });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateUserID", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiUpdateUserID";
                    request.BeginGetResponse(ProcessDefaultResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This and the three tournament calls below send the tournament ID first and route the
        /// reply through ProcessTournamentResponse.
        /// </summary>
        public bool ApiEnterTournament(string tournamentID, string userID, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { tournamentID, userID });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiEnterTournament", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiEnterTournament";
                    request.BeginGetResponse(ProcessTournamentResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool ApiLeaveTournament(string tournamentID, string userID, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { tournamentID, userID });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiLeaveTournament", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiLeaveTournament";
                    request.BeginGetResponse(ProcessTournamentResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool ApiGetTournamentInfo(string tournamentID, string userID, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { tournamentID, userID });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiGetTournamentInfo", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiGetTournamentInfo";
                    request.BeginGetResponse(ProcessTournamentResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the amount as a third field after the tournament and user IDs.
        /// </summary>
        public bool ApiUpdateTournament(string tournamentID, string userID, int amount, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { tournamentID, userID, amount.ToString() });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateTournament", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiUpdateTournament";
                    request.BeginGetResponse(ProcessTournamentResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs on completion of BeginGetRequestStream. It writes the body, and the using block
        /// closes the stream before the response is requested, which HttpWebRequest requires. On
        /// any exception it builds a response with errorCode -1, invokes the callback if there is
        /// one, and decrements the pending counter with Interlocked because callbacks may run on
        /// other threads.
        /// </summary>
        protected void ProcessRequestStream(IAsyncResult r)
        {
            PostRequestObject ro = (PostRequestObject)r.AsyncState;
            try
            {
                using (Stream postStream = ro.Request.EndGetRequestStream(r))
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(ro.Data);
                    postStream.Write(byteArray, 0, byteArray.Length);
                }
                ro.Request.BeginGetResponse(ProcessDefaultResponse, ro.State);
            }
            catch
            {
                CasinoClientResponse response = ro.State.CreateResponse();
                response.errorCode = -1;
                if (ro.State.callback != null)
                    ro.State.callback(response);
                System.Threading.Interlocked.Decrement(ref pending);
            }
        }

        /// <summary>
        /// Sends the wait state as text. PlayerAccount only uses 0 to clear the wait and 1 to start
        /// it.
        /// </summary>
        public bool ApiUpdateWait(string userID, int waitState, Action<CasinoClientResponse> response)
        {
            string values = CreateCommand(new string[] { userID, waitState.ToString() });
            values = SecurityHelper.Encrypt(values);
            try
            {
                Uri uri = CreateMethodUri("apiUpdateWait", new string[] { "cmd" }, new string[] { values });
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "apiUpdateWait";
                    request.BeginGetResponse(ProcessDefaultResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Requests num integers between min and max as plain text, one per line, from an external
        /// service instead of the game server. dwUser carries the caller's value through to
        /// ProcessQueryRandomResponse.
        /// </summary>
        public bool QueryRandom(int min, int max, int num, int user, Action<CasinoClientResponse> response)
        {
            try
            {
                Uri uri = new Uri("http://www.random.org/integers/?num=" + num.ToString() + "&min=" + min.ToString() + "&max=" + max.ToString() + "&col=1&base=10&format=plain&rnd=new");
                if (uri != null)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = "POST";
                    CasinoClientState state = new CasinoClientState();
                    state.request = request;
                    state.callback = response;
                    state.methodName = "QueryRandom";
                    state.dwUser = user;
                    request.BeginGetResponse(ProcessQueryRandomResponse, state);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
