using System;
using Billing;
using RENNONEX.Core.Logic;

namespace RENNONEX.Core.Store
{
    public class PurchasedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The full version, bought through the platform's billing service. A paid purchase is logged at the casino server
    /// and ends the trial.
    /// </summary>
    public static class StoreManager
    {
        public const string FullversionID = "fullversion";

        public static event EventHandler<PurchasedEventArgs> OnPurchased;

        public static bool Available
        {
            get { return BillingService.IsAvailable; }
        }

        public static void PurchaseFullversion()
        {
            BillingService.Purchase(FullversionID, Purchase_Completed);
        }

        private static void Purchase_Completed(bool paid, string receipt)
        {
            // An unpaid result changes nothing and raises no event.
            if (!paid)
                return;

            PlayerAccount.Instance.Net_LogPurchase(FullversionID, receipt);
            // Set after logging and before the event, so OnPurchased handlers already see the
            // trial ended.
            PlayerAccount.Instance.Trial = false;
            if (OnPurchased != null)
                OnPurchased(null, new PurchasedEventArgs());
        }
    }
}
