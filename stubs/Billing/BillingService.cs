// Stand-in for the platform's in-app billing service (Google Play Billing / the Windows Store), which this build
// cannot reach. Every purchase is answered unpaid; only a test's own call to AnswerPaid makes it answer paid.
using System;

namespace Billing
{
    public static class BillingService
    {
        private static bool answerPaid = false;

        public static bool IsAvailable
        {
            get { return true; }
        }

        /// <summary>
        /// Buys a product: completed(paid, receipt) is called at once.
        /// </summary>
        public static void Purchase(string productID, Action<bool, string> completed)
        {
            completed(answerPaid, answerPaid ? "receipt:" + productID : null);
        }

        /// <summary>
        /// For tests only.
        /// </summary>
        internal static void AnswerPaid(bool paid)
        {
            answerPaid = paid;
        }
    }
}
