/*
 * Carries the data for one casino client call. PostRequestObject bundles the web request, its
 * state and the string payload, and CasinoClientState builds a response tagged with its method
 * name.
 */
using System;
using System.Net;
using System.Threading;
using RENNONEX.Core.Serialization;

namespace RENNONEX.Core.Net
{
    internal class PostRequestObject
    {
        public HttpWebRequest Request;
        public CasinoClientState State;
        public string Data;

        public PostRequestObject(HttpWebRequest request, CasinoClientState state, string data)
        {
            this.Request = request;
            this.State = state;
            this.Data = data;
        }
    }

    internal class CasinoClientState
    {
        public string methodName;
        public HttpWebRequest request;
        public Action<CasinoClientResponse> callback;

        public int dwUser = -1;

        public CasinoClientState()
        {
            // Each new state atomically increments the shared CasinoClient.pending counter, so
            // concurrent constructions never lose a count.
            Interlocked.Increment(ref CasinoClient.pending);
        }

        public CasinoClientResponse CreateResponse()
        {
            return new CasinoClientResponse() {methodName = methodName};
        }
    }

    public class CasinoClientResponse : PersistentContainer
    {
        internal int errorCode;
        internal string methodName;

        public int ErrorCode
        {
            get { return errorCode; }
        }

        public string MethodName
        {
            get { return methodName; }
        }

        public bool Succeeded
        {
            // Zero is the only success code; any other value counts as failure.
            get { return errorCode == 0; }
        }
    }
}
