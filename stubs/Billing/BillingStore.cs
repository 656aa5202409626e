// Stand-in for the app store's billing service behind BillingController. It answers unpaid: a
// purchase fails and a restore finds nothing, unless a test has called AnswerPaidForTests; then
// purchases are confirmed, and a restore finds the products bought since and those the test named.
using System;
using System.Collections.Generic;
using StandIns;

namespace Billing
{
    public static class BillingStore
    {
        private static bool paid;
        private static List<string> owned = new List<string>();

        // For tests only: paid or not from now on, owning the named products (false forgets all).
        public static void AnswerPaidForTests(bool answerPaid, params string[] ownedProducts)
        {
            paid = answerPaid;
            owned.Clear();
            if (paid && ownedProducts != null)
            {
                owned.AddRange(ownedProducts);
            }
        }

        public static void Purchase(string productId, Action<bool> done)
        {
            if (paid)
            {
                if (!owned.Contains(productId))
                {
                    owned.Add(productId);
                }
                Report.Say("store: purchase " + productId + " confirmed");
            }
            else
            {
                Report.Say("store: purchase " + productId + " failed (unpaid)");
            }
            done(paid);
        }

        public static void Restore(Action<List<string>> done)
        {
            if (owned.Count == 0)
            {
                Report.Say("store: restore found nothing");
            }
            else
            {
                Report.Say("store: restore found " + string.Join(", ", owned.ToArray()));
            }
            done(new List<string>(owned));
        }
    }
}
