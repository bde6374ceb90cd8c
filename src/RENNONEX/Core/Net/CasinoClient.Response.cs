using System;
using System.IO;
using System.Net;
using System.Threading;

namespace RENNONEX.Core.Net
{
    public partial class CasinoClient
    {
        /// <summary>
        /// Requests under way: the program's exit waits for them (two seconds at most), so that the credits sent on exit arrive.
        /// </summary>
        internal static int pending = 0;

        /// <summary>
        /// On exit, the process waits up to 2000 ms for pending to reach zero, then goes on
        /// regardless.
        /// </summary>
        static CasinoClient()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) => SpinWait.SpinUntil(() => pending <= 0, 2000);
        }

        /// <summary>
        /// Ends the request and returns the server's reply, or null with the error code -1 when it could not be had.
        /// </summary>
        private string EndRequest(IAsyncResult result, CasinoClientState state, CasinoClientResponse response)
        {
            try
            {
                // Any failure here, including an HTTP error status, which HttpWebRequest throws as
                // a WebException, ends with error code -1.
                using (WebResponse webResponse = state.request.EndGetResponse(result))
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                response.errorCode = -1;
                return null;
            }
        }

        /// <summary>
        /// The server answers "key=value" lines; its ErrorCode (0 when missing) becomes the response's error code.
        /// </summary>
        private void ProcessResponse(IAsyncResult result)
        {
            CasinoClientState state = (CasinoClientState)result.AsyncState;
            CasinoClientResponse response = state.CreateResponse();
            string reply = EndRequest(result, state, response);
            if (reply != null)
            {
                response.Read(new StringReader(reply));
                response.errorCode = response.AsInteger("ErrorCode");
            }

            if (state.callback != null)
                state.callback(response);
            // Lowered only after the callback has run, so the exit wait also covers the callback.
            Interlocked.Decrement(ref pending);
        }

        /// <summary>
        /// The three handlers share one parser and differ only in name.
        /// </summary>
        protected void ProcessApiLoginResponse(IAsyncResult result)
        {
            ProcessResponse(result);
        }

        protected void ProcessDefaultResponse(IAsyncResult result)
        {
            ProcessResponse(result);
        }

        protected void ProcessTournamentResponse(IAsyncResult result)
        {
            ProcessResponse(result);
        }

        /// <summary>
        /// random.org answers one number a line: they become the values "0", "1", ...; "User" is the caller's dwUser.
        /// </summary>
        protected void ProcessQueryRandomResponse(IAsyncResult result)
        {
            CasinoClientState state = (CasinoClientState)result.AsyncState;
            CasinoClientResponse response = state.CreateResponse();
            string reply = EndRequest(result, state, response);
            if (reply != null)
            {
                // Empty lines are dropped, and Trim removes the '\r' of CRLF endings. "4\n17\n"
                // gives "0"="4" and "1"="17".
                string[] lines = reply.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    response.AsString(i.ToString(), lines[i].Trim());
                }
            }
            // Set even when the request failed, so the caller can tell which query answered.
            response.AsInteger("User", state.dwUser);

            if (state.callback != null)
                state.callback(response);
            Interlocked.Decrement(ref pending);
        }
    }
}
