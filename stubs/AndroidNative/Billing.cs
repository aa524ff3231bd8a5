// Stand-in for the Play store's billing: one product, answered in memory, nothing is charged.
using System;
using System.Collections.Generic;

public enum BillingResponse { FAILED, PAID, DEFERRED }

public class BillingProduct
{
    public string id, title, price;
    public float priceValue;
}

public static class PlayBilling
{
    public static bool isReady = true;
    public static List<BillingProduct> products = new List<BillingProduct>
    {
        new BillingProduct { id = "piggybank", title = "Piggy Bank", price = "$1.99", priceValue = 1.99F }
    };
    public static BillingResponse answer = BillingResponse.FAILED;
    public static Action<string, BillingResponse> OnPurchaseFinished = delegate { };

    /// <summary>
    /// Reports at once with the preset answer, where a store purchase waits for the buyer.
    /// </summary>
    public static void Purchase(string productId)
    {
        Console.WriteLine("Store: purchase of " + productId + " (" + answer + ").");
        OnPurchaseFinished(productId, answer);
    }

    public static BillingProduct GetProduct(string id)
    {
        return products.Find(p => p.id == id);
    }
}
