/// <summary>
/// Fixed English strings: titles, messages and button captions for a notification prompt and a
/// rating prompt, plus short upper-case labels about free, unlocked and purchasable cars.
/// </summary>
public class GE_CopyDeck
{
    public const string NotificationTitle = "Free cars";
    public const string NotificationMessage = "Can we tell you when your next free car is ready?";
    public const string NotificationYes = "Yes";
    public const string NotificationNo = "No thanks";

    public const string RateTitle = "Enjoying the ride?";
    public const string RateMessage = "Please rate the game. It only takes a moment.";
    public const string RateYes = "Rate now";
    public const string RateRemind = "Later";
    public const string RateNo = "No thanks";

    public const string FreeCar = "FREE CAR IN";
    public const string FreeCarExclamation = "FREE CAR!";
    public const string UnlockCar = "UNLOCK A CAR";
    public const string Purchase = "PURCHASE";
    public const string CarEarn2X = "EARN 2X COINS";
    public const string Available = "AVAILABLE";
}
