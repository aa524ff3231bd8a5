/*
 * Keeps the player's progress and preferences in local storage under fixed keys; each property
 * reads or writes its key on every access, with nothing cached. Coins, owned cars, distance per
 * car, purchases, the free-car timer and the rating prompt all live here. Car prices, the free-car
 * notification delay and the decision to ask for a rating are worked out from these stored values.
 */
using System;

public class GE_GameSettings
{
    public const int carCostIncrease = 250;
    static readonly TimeSpan _freebieInterval = TimeSpan.FromHours(6.0);

    public static bool autoLoginGooglePlay
    {
        get { return MGLocalStorage.getInt("autoLoginGooglePlay", 1) == 1; }
        set { MGLocalStorage.setInt("autoLoginGooglePlay", value ? 1 : 0); }
    }

    public static bool allowedToAskRating
    {
        get { return MGLocalStorage.getInt("allowedToAskRating", 1) == 1; }
        set { MGLocalStorage.setInt("allowedToAskRating", value ? 1 : 0); }
    }

    public static int timesAskedRating
    {
        get { return MGLocalStorage.getInt("timesAskedRating", 0); }
        set { MGLocalStorage.setInt("timesAskedRating", value); }
    }

    // Once a day at most, three times in all, until an answer stops it.
    public static bool canAskRating
    {
        get { return allowedToAskRating && timesAskedRating < 3 && (timesAskedRating == 0 || MGNotifications.timeSinceLastAsked.TotalDays >= 1.0); }
    }

    public static string selectedCar
    {
        get { return MGLocalStorage.getString("selectedCar", string.Empty); }
        set { MGLocalStorage.setString("selectedCar", value); }
    }

    public static bool hasPlayedTutorial
    {
        get { return MGLocalStorage.getInt("hasPlayedTutorial", 0) == 1; }
        set { MGLocalStorage.setInt("hasPlayedTutorial", value ? 1 : 0); }
    }

    public static void unlockCar(string carID)
    {
        MGLocalStorage.setInt("ownedCar_" + carID, 1);
    }

    public static float getDistanceAllTime(string carID)
    {
        return MGLocalStorage.getFloat("distanceAllTime_" + carID, 0.0F);
    }

    public static void addDistanceAllTime(string carID, float distance)
    {
        MGLocalStorage.setFloat("distanceAllTime_" + carID, getDistanceAllTime(carID) + distance);
    }

    public static int numCoins
    {
        get { return MGLocalStorage.getInt("numCoins", 0); }
    }

    public static void addCoins(int amount)
    {
        MGLocalStorage.setInt("numCoins", numCoins + amount);
    }

    public static void spendCoins(int amount)
    {
        // Subtracts without looking at the balance, so callers must confirm that numCoins covers
        // the amount.
        MGLocalStorage.setInt("numCoins", numCoins - amount);
    }

    public static int numCarsOwned
    {
        get { return MGLocalStorage.getInt("numCarsOwned", 0); }
        set { MGLocalStorage.setInt("numCarsOwned", value); }
    }

    // Each car owned makes the next one dearer.
    public static int carCost
    {
        // For example, with 2 cars owned the price is 500 + 250 × 2 = 1000 coins.
        get { return 500 + carCostIncrease * numCarsOwned; }
    }

    public static TimeSpan timeTilFreebie
    {
        // nextFreebie holds DateTime ticks as text. When the key is unset, the default 0 gives the
        // year 1, so the span is far below zero; a value that is not a number makes long.Parse
        // throw.
        get { return new DateTime(long.Parse(MGLocalStorage.getString("nextFreebie", "0"))) - DateTime.Now; }
    }

    public static void claimFreebie()
    {
        // Claiming restarts the clock: the next free car is due six hours from now, stored as
        // ticks so that timeTilFreebie can rebuild the time.
        MGLocalStorage.setString("nextFreebie", (DateTime.Now + _freebieInterval).Ticks.ToString());
    }

    public static void SetNotificationFreebie()
    {
        // The delay is the number of seconds left on the free-car timer, which is negative when
        // the car is already due.
        MGNotifications.SetNotification(MGNotifications.GetNewCarNotificationCopy(), MGNotifications.GetNewCarNotificationCopySubtitle(), timeTilFreebie.TotalSeconds);
    }

    public static void setItemPurchaseded(string productID)
    {
        MGLocalStorage.setInt("purchased_" + productID, 1);
    }

    public static bool hasPurchasediAP(string productID)
    {
        return MGLocalStorage.getInt("purchased_" + productID, 0) == 1;
    }
}
