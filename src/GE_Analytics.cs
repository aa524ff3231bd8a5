/*
 * Sends the game's custom events through Unity Analytics; each public method names one event and
 * passes its parameters to send as alternating names and values.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public class GE_Analytics
{
    /// <summary>
    /// Pairs the arguments in order, name then value: ("amount", 5, "item", "car") gives the data
    /// {amount: 5, item: car}. An odd count throws IndexOutOfRangeException on the last name, a
    /// name that is not a string throws InvalidCastException, and a repeated name keeps the later
    /// value.
    /// </summary>
    static void send(string inEvent, params object[] inNamesAndValues)
    {
        Dictionary<string, object> tData = new Dictionary<string, object>();
        for (int i = 0; i < inNamesAndValues.Length; i += 2)
        {
            tData[(string)inNamesAndValues[i]] = inNamesAndValues[i + 1];
        }
        Analytics.CustomEvent(inEvent, tData);
    }

    public static void Linkout(string inLink)
    {
        send("Linkout", "link", inLink);
    }

    public static void ClaimFreeCar(int inCarsOwned)
    {
        send("ClaimFreeCar", "carsOwned", inCarsOwned);
    }

    public static void PurchaseCarWithCoins(int inCarsOwned)
    {
        send("PurchaseCarWithCoins", "carsOwned", inCarsOwned);
    }

    public static void SpendCoins(int inAmount, string inItem)
    {
        send("SpendCoins", "amount", inAmount, "item", inItem);
    }

    public static void PurchaseBegin(string inProductID)
    {
        send("PurchaseBegin", "productID", inProductID);
    }

    public static void PurchaseCarWithIAP(string inCarID, int inCarsOwned)
    {
        send("PurchaseCarWithIAP", "carID", inCarID, "carsOwned", inCarsOwned);
    }

    public static void PurchaseEnd(string inState, string inName, string inType, float inPrice, string inProductID)
    {
        send("PurchaseEnd", "state", inState, "name", inName, "type", inType, "price", inPrice, "productID", inProductID);
    }
}
