/*
 * Passes purchases to PlayBilling and turns each billing answer into an IAP_GENERIC_STATE for
 * whoever set TransactionComplete; init must run first so that results reach onPurchaseFinished.
 */
using System;

// The game's store wrapper over the Play store's billing.
public class MGIAP
{
    /// <summary>
    /// A single listener slot: assigning it replaces any earlier handler, and with none set,
    /// results are dropped.
    /// </summary>
    public static Action<IAP_GENERIC_STATE, string> TransactionComplete;

    public static bool isStoreReady
    {
        get { return PlayBilling.isReady; }
    }

    public static void init()
    {
        PlayBilling.OnPurchaseFinished = onPurchaseFinished;
    }

    static void onPurchaseFinished(string inProductID, BillingResponse inResponse)
    {
        // PAID maps to succeeded and DEFERRED to deferred; every other response counts as failed.
        IAP_GENERIC_STATE tState = inResponse == BillingResponse.PAID ? IAP_GENERIC_STATE.succeeded : inResponse == BillingResponse.DEFERRED ? IAP_GENERIC_STATE.deferred : IAP_GENERIC_STATE.failed;
        if (TransactionComplete != null)
        {
            TransactionComplete(tState, inProductID);
        }
    }

    public static void purchaseItem(string inProductID)
    {
        PlayBilling.Purchase(inProductID);
    }

    public static string getDisplayName(string inProductID)
    {
        return PlayBilling.GetProduct(inProductID).title;
    }

    public static float getUnformattedPrice(string inProductID)
    {
        return PlayBilling.GetProduct(inProductID).priceValue;
    }

    public static string getLocalPrice(string inProductID)
    {
        return PlayBilling.GetProduct(inProductID).price;
    }
}
