/*
 * Drives the car select screen through the host. Each test boots the game with GE_MainTests.start,
 * sends taps and drags as mouse states on fixed 60 Hz frames, then checks the screen's texts, car
 * thumbnails, buttons, saved settings and the lines captured from console output. The constructor
 * resets prefs, the Google Play, notification and popup stubs, and sends Console to a writer for
 * this test only. Dispose puts the billing and IAP stubs and the console back. All of this is
 * static state shared between tests, so it depends on the assembly-wide setting that stops tests
 * running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CarSelectTests : IDisposable
{
    /// <summary>
    /// Static, so the real console writer is captured once and Dispose can restore it after each
    /// test has replaced it.
    /// </summary>
    static readonly TextWriter console = Console.Out;
    /// <summary>
    /// Collects every console line of one test. Asserts search it for "Sound:", "Analytics:" and
    /// "Store:" lines, and fanfareAfter reads from an offset taken earlier.
    /// </summary>
    StringWriter log = new StringWriter();

    public CarSelectTests()
    {
        PlayerPrefs.DeleteAll();
        // Sign-ins made while the game starts succeed, so achievements reach the fresh
        // GooglePlayManager that achieved() reads.
        GooglePlayConnection.answer = GP_ConnectionResultCode.SUCCESS;
        GooglePlayManager.Instance = new GooglePlayManager();
        AndroidNotificationManager.Instance = new AndroidNotificationManager();
        // Clears any popup left by an earlier test, so the Null and IsType checks on
        // AndroidPopUp.open see only this test's popups.
        AndroidPopUp.open = null;
        Console.SetOut(log);
    }

    public void Dispose()
    {
        // The store test changes both billing stub values, so they are reset here whatever the
        // test did.
        PlayBilling.answer = BillingResponse.FAILED;
        PlayBilling.isReady = true;
        MGIAP.TransactionComplete = null;
        Console.SetOut(console);
    }

    static UI_Screen_CarSelect screen => UI_Screen_CarSelect.instance;
    static Type current => MGMenuSystem.instance.currentScreen?.GetType();
    static bool achieved(string id) => GooglePlayManager.Instance.Achievements.Contains(id);
    static string[] texts => screen.GetComponentsInChildren<MGTextField>().Select(t => t.uText.text).ToArray();
    /// <summary>
    /// Only cars placed below y = -600 count as carousel thumbnails, which keeps any other
    /// GE_PlayerCar under the screen out of these lists.
    /// </summary>
    static GE_PlayerCar[] thumbs => screen.GetComponentsInChildren<GE_PlayerCar>().Where(c => c.y < -600.0F).ToArray();
    static GE_PlayerCar thumb(string id) => thumbs.Single(c => c.carDataID == id);
    /// <summary>
    /// The centred thumbnail is the one within one unit of x = 0. Single throws if zero or two cars
    /// are there, so call it only after scrolling has settled.
    /// </summary>
    static GE_PlayerCar centred => thumbs.Single(c => Mathf.Abs(c.x) < 1.0F);
    /// <summary>
    /// Single throws unless exactly one button matches, so each selector must pick out a single
    /// button.
    /// </summary>
    static MGButton button(Func<MGButton, bool> which) => screen.GetComponentsInChildren<MGButton>().Single(which);
    static MGBaseObject sprite(string name) => screen.GetComponentsInChildren<MGBaseObject>().Single(o => o.name == name);

    static void steps(int n)
    {
        // Each step is 1/60 s, so steps(60) is one second of game time.
        for (int i = 0; i < n; i++)
        {
            Host.Step(1.0F / 60.0F);
        }
    }

    static void mouse(bool down, float x, float y)
    {
        // Maps screen coordinates, which have their origin at the centre, to host pixels: x/1.6 +
        // 360 and y/1.6 + 640. For example (100, -734) becomes (422.5, 181.25). The step that
        // follows lets the frame see the new state.
        Host.SetMouse(down, new Vector3(360.0F + x / 1.6F, 640.0F + y / 1.6F, 0.0F));
        steps(1);
    }

    /// <summary>
    /// A tap is a press and a release at one point, over two frames.
    /// </summary>
    static void tap(float x, float y)
    {
        mouse(true, x, y);
        mouse(false, x, y);
    }

    static void tap(MGBaseObject o)
    {
        tap(o.x, o.y);
    }

    static void reopen(string car = null)
    {
        // The optional car id is passed to the screen. The 120 frames (two seconds) let the
        // opening animations and any scrolling finish before asserts.
        MGMenuSystem.instance.openUIScreen(typeof(UI_Screen_CarSelect), car);
        steps(120);
    }

    static void later(int coins)
    {
        // claimFreebie before reopening makes the screen open with the free-car countdown running,
        // as the "05:59:" checks expect, rather than with a free car available.
        GE_GameSettings.addCoins(coins);
        GE_GameSettings.claimFreebie();
        reopen();
    }

    void fanfareAfter(int from)
    {
        // Only log text written at or after from is searched, so a fanfare from an earlier unlock
        // can't satisfy the check.
        string s = log.ToString().Substring(from);
        int a = s.IndexOf("Sound: carRevealAnticipation");
        // Passes only if the anticipation sound comes first. If either sound is missing, IndexOf
        // gives -1 and the range check fails.
        Assert.InRange(a, 0, s.IndexOf("Sound: carUnlockFanfare"));
    }

    /// <summary>
    /// A car counts as black (locked) when every renderer under it uses the shared black material.
    /// A car with no renderers also counts as black, since All is true on empty.
    /// </summary>
    static bool black(GE_PlayerCar c) => c.GetComponentsInChildren<MeshRenderer>().All(r => r.sharedMaterial == GE_Assets.instance.mat_black);

    [Fact]
    public void FirstOpenUnlocksAnIntroCarWithFanfareAsksRatingAndStartsTheTutorial()
    {
        MGNotifications.deniedNotifications = true;
        GE_MainTests.start(false);
        string car = GE_GameSettings.selectedCar;
        Assert.Contains(car, new[] { "herbie", "tractor" });
        // Reads the screen's private _cars list by reflection. On the first open it holds just the
        // three intro cars, in this order.
        FieldInfo cars = typeof(UI_Screen_CarSelect).GetField("_cars", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(new[] { "herbie", "tractor", "tank" }, ((List<GE_PlayerCar>)cars.GetValue(screen)).Select(c => c.carDataID));
        // Together with the one frame start already ran, the rate-us popup must not be open after
        // 90 frames but must be open by frame 108.
        steps(89);
        Assert.Null(AndroidPopUp.open);
        steps(18);
        Assert.IsType<AndroidRateUsPopUp>(AndroidPopUp.open);
        steps(60);
        fanfareAfter(0);
        // At this point the revealed intro car is the only GE_PlayerCar under the screen.
        GE_PlayerCar big = screen.GetComponentsInChildren<GE_PlayerCar>().Single();
        Assert.Equal(car, big.carDataID);
        Assert.Contains(big.carDisplayName.ToUpper(), texts);
        Assert.True(big.isOwned && !black(big));
        Assert.Equal(LayerMask.NameToLayer("carUI"), big.gibs.layer);

        // Tapping the centre with the intro car shown leaves the menus (current becomes null),
        // gives that car to the game engine and marks the tutorial as played.
        tap(0.0F, 0.0F);
        Assert.Null(current);
        Assert.Equal(car, GE_GameEngine.instance.playerCar.carDataID);
        Assert.True(GE_GameSettings.hasPlayedTutorial);
    }

    [Fact]
    public void BackGoesToTheSetScreenOnceThenToLevelSelectAndMissesJustOutside()
    {
        GE_MainTests.start(false);
        MGButton back = button(b => b.label.uText.text == "BACK");
        // The button's width must equal its mesh's widest x, doubled and scaled, so the w2 and h2
        // offsets used below match the drawn edge.
        Assert.Equal(back.w, back.GetComponent<MeshFilter>().mesh.vertices.Max(v => v.x) * 2.0F * back.s);
        // Taps 2 units outside the right edge and below the bottom edge must miss. The tap 2 units
        // inside the right edge must hit.
        tap(back.x + back.w2 + 2.0F, back.y);
        tap(back.x, back.y - back.h2 - 2.0F);
        Assert.Equal(typeof(UI_Screen_CarSelect), current);
        tap(back.x + back.w2 - 2.0F, back.y);
        Assert.Equal(typeof(UI_Screen_MainMenu), current);

        // On the first back press the target was the main menu. After a reopen it is level select,
        // until setBackClass chooses another screen.
        reopen();
        tap(button(b => b.label.uText.text == "BACK"));
        Assert.Equal(typeof(UI_Screen_LevelSelect), current);
        UI_Screen_CarSelect.setBackClass<UI_Screen_MainMenu>();
        reopen();
        tap(button(b => b.label.uText.text == "BACK"));
        Assert.Equal(typeof(UI_Screen_MainMenu), current);
    }

    [Fact]
    public void LaterOpenShowsCoinsCountdownLocksCostOdometerAndScrollsAndSelects()
    {
        GE_MainTests.start(false);
        GE_GameSettings.unlockCar("herbie");
        GE_GameSettings.unlockCar("tractor");
        // The buy prices asserted here and in the buying test fit 500 + 250 per owned car: 2 owned
        // gives 1000, 9 gives 2750 and 10 gives 3000.
        GE_GameSettings.numCarsOwned = 2;
        GE_GameSettings.selectedCar = "herbie";
        GE_GameSettings.hasPlayedTutorial = true;
        GE_GameSettings.addDistanceAllTime("herbie", 12345.0F);
        later(5000);
        Assert.Contains(5000.ToString("n0"), texts);
        Assert.Contains(texts, t => t.StartsWith("05:59:"));
        // The expected odometer text is built with the same "n0" formatting, so it follows the
        // current culture's separators and rounding.
        Assert.Contains((12345.0F / 10.0F).ToString("n0"), texts);
        Assert.True(black(thumb("piggybank")) && !black(thumb("herbie")) && !black(thumb("tractor")));
        MGButton buy = button(b => b.name == "gBtnMedWhite");
        Assert.Equal("1000", buy.label.uText.text);
        Assert.Equal(Color.black, buy.label.uText.color);
        // With enough coins the price is black and the button is on frame 1. The buying test shows
        // red and frame 2 when coins fall short.
        Assert.Equal(1, buy.currentFrame);
        Assert.Equal("herbie", centred.carDataID);

        // Presses on the thumbnail row at x = 100 and drags to 60 before releasing. The 180 frames
        // let the carousel settle, and it must then have moved off herbie.
        mouse(true, 100.0F, -734.0F);
        mouse(true, 60.0F, -734.0F);
        mouse(false, 60.0F, -734.0F);
        steps(180);
        Assert.NotEqual("herbie", centred.carDataID);

        // Tapping a thumbnail scrolls it to the centre. The tank is locked, so a centre tap on it
        // neither selects it nor leaves the screen.
        tap(thumb("tank"));
        steps(120);
        Assert.Equal("tank", centred.carDataID);
        tap(0.0F, 0.0F);
        tap(thumb("tank"));
        steps(10);
        Assert.Equal(typeof(UI_Screen_CarSelect), current);
        Assert.Equal("herbie", GE_GameSettings.selectedCar);

        // The tractor is owned, so after it scrolls in, a centre tap selects it and moves on to
        // level select.
        tap(thumb("tractor"));
        steps(120);
        tap(0.0F, 0.0F);
        Assert.Equal("tractor", GE_GameSettings.selectedCar);
        Assert.Equal(typeof(UI_Screen_LevelSelect), current);
    }

    [Fact]
    public void BuyingSpendsTheGrowingCostUnlocksWithFanfareAndReportsUnlessTooFewCoins()
    {
        GE_MainTests.start(false);
        // With 9 cars counted and 3000 coins, the 2750 price leaves 250 coins.
        GE_GameSettings.numCarsOwned = 9;
        later(3000);
        MGButton buy = button(b => b.name == "gBtnMedWhite");
        Assert.Equal("2750", buy.label.uText.text);
        Assert.False(achieved("achievement_10_cars"));
        // Remembers the log length so the fanfare check only looks at sounds from this purchase.
        int from = log.ToString().Length;
        tap(buy);
        steps(180);
        fanfareAfter(from);
        Assert.Equal(250, GE_GameSettings.numCoins);
        Assert.Equal(10, GE_GameSettings.numCarsOwned);
        // numCarsOwned was set directly to 9, so only the intro car and the one just bought are
        // owned thumbnails.
        Assert.Equal(2, thumbs.Count(c => c.isOwned && !c.unlockedViaIAP));
        Assert.True(achieved("achievement_new_car") && achieved("achievement_10_cars") && !achieved("achievement_30_cars"));
        Assert.Contains("Analytics: PurchaseCarWithCoins carsOwned=9", log.ToString());
        Assert.Contains("Analytics: SpendCoins amount=2750, item=Random Car", log.ToString());
        Assert.Contains("250", texts);

        // After the purchase the price rises to 3000. Having only 250 coins turns the label red,
        // the button to frame 2 and its vertex alpha below 1, and a tap buys nothing.
        Assert.Equal("3000", buy.label.uText.text);
        Assert.Equal(Color.red, buy.label.uText.color);
        Assert.Equal(2, buy.currentFrame);
        Assert.True(buy.GetComponent<MeshFilter>().mesh.colors[0].a < 1.0F);
        tap(buy);
        steps(60);
        Assert.Equal(250, GE_GameSettings.numCoins);
        Assert.Equal(2, thumbs.Count(c => c.isOwned));

        // The 250 coins left plus 7500 make 7750, exactly the price expected at 29 cars. So the
        // tap buys the 30th car and grants the achievement without waiting any frames.
        GE_GameSettings.numCarsOwned = 29;
        later(7500);
        Assert.False(achieved("achievement_30_cars"));
        tap(button(b => b.name == "gBtnMedWhite"));
        Assert.True(achieved("achievement_30_cars"));
    }

    [Fact]
    public void ADueFreeCarIsClaimedInsteadTimesTheNextAndNotifiesOnceAllowed()
    {
        GE_MainTests.start(false);
        // A plain reopen, without claimFreebie, so a free car is due.
        reopen();
        MGButton buy = button(b => b.name == "gBtnMedWhite");
        Assert.Contains("AVAILABLE", texts);
        Assert.Equal("FREE CAR!", buy.label.uText.text);
        tap(buy);
        steps(10);
        // Claiming costs no coins and takes the count from 1 to 2. It grants the free-car
        // achievement but not the new-car one.
        Assert.Equal(0, GE_GameSettings.numCoins);
        Assert.Equal(2, GE_GameSettings.numCarsOwned);
        Assert.Equal(2, thumbs.Count(c => c.isOwned));
        Assert.True(achieved("achievement_free_car") && !achieved("achievement_new_car") && !achieved("achievement_10_cars"));
        Assert.Contains("Analytics: ClaimFreeCar", log.ToString());
        Assert.InRange(GE_GameSettings.timeTilFreebie.TotalHours, 5.99, 6.0);
        Assert.Contains(texts, t => t.StartsWith("05:59:"));
        // After the claim a dialog asks about notifications. Nothing is scheduled until YES, and
        // then one notification is set about six hours ahead, matching the countdown.
        Assert.IsType<AndroidDialog>(AndroidPopUp.open);
        Assert.Empty(AndroidNotificationManager.Instance.scheduled);
        AndroidPopUp.Answer(AndroidDialogResult.YES);
        Assert.InRange((AndroidNotificationManager.Instance.scheduled.Single().time - DateTime.Now).TotalHours, 5.99, 6.0);
    }

    [Fact]
    public void TheStoreCarShowsOnlyWhenReadyAndUnlocksOnlyWhenPaid()
    {
        GE_MainTests.start(false);
        // With billing not ready and the tank left out of the build, only the two intro cars
        // appear. With both restored, the tank and the store car join them.
        PlayBilling.isReady = false;
        GE_Assets.instance.loadedCars["tank"].includeInBuild = false;
        later(0);
        Assert.Equal(new[] { "herbie", "tractor" }, thumbs.Select(c => c.carDataID));
        PlayBilling.isReady = true;
        GE_Assets.instance.loadedCars["tank"].includeInBuild = true;
        reopen();
        Assert.Equal(new[] { "herbie", "tractor", "tank", "piggybank" }, thumbs.Select(c => c.carDataID));
        string car = GE_GameSettings.selectedCar;

        tap(thumb("piggybank"));
        steps(120);
        Assert.Contains("PURCHASE", texts);
        Assert.Contains("$1.99", texts);
        tap(sprite("gPurchaseBtn"));
        tap(sprite("gPurchaseBtn"));
        // Splitting on the failure line and subtracting 1 counts its occurrences: both taps must
        // each log one failed purchase.
        Assert.Equal(2, log.ToString().Split("Store: purchase of piggybank (FAILED)").Length - 1);
        Assert.False(thumb("piggybank").isOwned);
        Assert.Equal(car, GE_GameSettings.selectedCar);

        // With the billing stub answering PAID, one tap unlocks the store car, selects it and
        // shows its display name.
        PlayBilling.answer = BillingResponse.PAID;
        tap(sprite("gPurchaseBtn"));
        steps(60);
        Assert.True(thumb("piggybank").isOwned);
        Assert.Equal("piggybank", GE_GameSettings.selectedCar);
        Assert.Contains("PIGGY BANK", texts);
    }

    [Fact]
    public void OpenedWithACarItScrollsThereUnlocksItWithFanfareAndItsSponsorLinksOut()
    {
        GE_MainTests.start(false);
        int from = log.ToString().Length;
        // Opening with "tank" scrolls to that car and unlocks it with the fanfare, taking the
        // owned count from 1 to 2.
        reopen("tank");
        steps(60);
        fanfareAfter(from);
        Assert.Equal("tank", centred.carDataID);
        Assert.True(centred.isOwned);
        Assert.Equal(2, GE_GameSettings.numCarsOwned);
        Assert.Contains("TANK", texts);
        // Tapping the sponsor logo must log both the URL opening and a Linkout analytics event.
        tap(sprite("gSponsorLogo"));
        Assert.Contains("Application.OpenURL: https://www.example.com/sponsor", log.ToString());
        Assert.Contains("Analytics: Linkout link=sponsorLink", log.ToString());
    }
}
