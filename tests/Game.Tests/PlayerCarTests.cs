/*
 * Drives the game through a shared host: each test resets with GE_MainTests.start, picks a car by
 * id in GE_GameSettings, starts the tutorial level and advances fixed frames with Host.Step. It
 * then checks the player car, the tank's treads, turret and particles, the saved settings and the
 * leaderboard scores sent. Every test calls start before stepping, because the car it checks is
 * the one GE_GameEngine holds after the level loads.
 */
using UnityEngine;
using Xunit;

public class PlayerCarTests
{
    /// <summary>
    /// One 60 Hz frame. The tread test works out its expected offsets from this step.
    /// </summary>
    const float dt = 1.0F / 60.0F;

    static GE_PlayerCar start(string id)
    {
        GE_MainTests.start(false);
        // The id is set before startLevel so the level spawns that car's class, as the first test
        // checks.
        GE_GameSettings.selectedCar = id;
        GE_Main.instance.startLevel(LEVEL_TYPE.tutorial);
        return GE_GameEngine.instance.playerCar;
    }

    static void steps(int n)
    {
        for (int i = 0; i < n; ++i)
        {
            Host.Step(dt);
        }
    }

    static float tread(GE_PlayerCar_Tank tank, int i)
    {
        // Treads scroll along the texture's vertical axis, so only the y offset is read.
        return tank.treadRenderers[i].material.GetTextureOffset("_MainTex").y;
    }

    [Fact]
    public void StartLevelDrivesANewCarOfTheSelectedClassAndCountsTheTutorial()
    {
        foreach (var (id, type) in new[] { ("herbie", typeof(GE_PlayerCar_Herbie)), ("tank", typeof(GE_PlayerCar_Tank)), ("tractor", typeof(GE_PlayerCar_Tractor)) })
        {
            // Cleared on every pass so the tutorial flag starts false for each car.
            PlayerPrefs.DeleteAll();
            Assert.False(GE_GameSettings.hasPlayedTutorial);
            GE_PlayerCar car = start(id);
            Assert.IsType(type, car);
            // The car being driven is a new instance, not the loaded asset.
            Assert.NotSame(GE_Assets.instance.loadedCars[id], car);
            Vector3 from = car.transform.position;
            steps(30);
            float dist = GE_GameEngine.instance.getPlayerDist();
            Assert.True(dist > 20.0F);
            // The reported distance matches straight-line displacement to three decimals.
            Assert.Equal(dist, Vector3.Distance(from, car.transform.position), 3);
            Assert.True(GE_GameSettings.hasPlayedTutorial);
        }
    }

    [Fact]
    public void TankTreadsScrollWithSpeedAndWrapAndTurretTurns()
    {
        GE_PlayerCar_Tank tank = (GE_PlayerCar_Tank)start("tank");
        float last = 0.0F;
        int wraps = 0;
        for (int i = 0; i < 36; ++i)
        {
            tank.speed = 20.0F + i;
            Host.Step(dt);
            float o = tread(tank, 0);
            // Expected offset if no wrap happens, e.g. at speed 20 one frame adds 20 × (1/60) ×
            // 0.02 ≈ 0.0067. Speed rises by one each frame, so passing 0.05 and wrapping twice
            // fits within 36 frames.
            float grown = last + tank.speed * dt * 0.02F;
            Assert.Equal(o, tread(tank, 1));
            Assert.True(o <= 0.05F);
            if (o < last)
            {
                Assert.True(grown > 0.05F);
                // A wrap sets the offset to exactly -0.13 rather than subtracting the overshoot.
                Assert.Equal(-0.13F, o);
                wraps++;
            }
            else
            {
                Assert.Equal(grown, o, 4);
            }
            last = o;
        }
        Assert.True(wraps >= 2);
        Assert.True(Quaternion.Angle(Quaternion.identity, tank._turretObject.transform.rotation) > 1.0F);
    }

    [Fact]
    public void TankCannonFiresAtEachWholeThousandFromOneThousand()
    {
        GE_PlayerCar_Tank tank = (GE_PlayerCar_Tank)start("tank");
        int frames = 0;
        while (tank.distance < 2002.0F)
        {
            Host.Step(dt);
            float d = tank.distance;
            // Counts the frames whose distance lies in [1000, 1001) or [2000, 2001). Each such
            // frame should add 120 particles to every system, e.g. after three such frames each
            // system holds 360.
            if ((d >= 1000.0F && d < 1001.0F) || (d >= 2000.0F && d < 2001.0F))
            {
                frames++;
            }
            foreach (ParticleSystem ps in tank.particleSystems)
            {
                Assert.Equal(120 * frames, ps.particleCount);
            }
        }
        Assert.True(frames >= 2);
    }

    [Fact]
    public void DieStopsTheCarShowsGibsThrowsTheDriverAndAddsTheRun()
    {
        PlayerPrefs.DeleteAll();
        float total = 0.0F;
        // Prefs are cleared only once, so the all-time distance in total builds up across both
        // runs. Run 2 drives 40 frames.
        for (int run = 1; run <= 2; ++run)
        {
            GE_PlayerCar car = start("herbie");
            steps(20 * run);
            Vector3 at = car.transform.position;
            float d = car.distance;
            total += d;
            car.die();
            // Five more frames show that the distance, the position and the gibs stay fixed after
            // death.
            steps(5);
            Assert.Equal(d, GE_GameEngine.instance.getPlayerDist());
            Assert.Equal(at, car.transform.position);
            Assert.True(car.gibs.activeInHierarchy);
            Assert.Equal(at, car.gibs.transform.position);
            Assert.Null(car.driver.transform.parent);
            Rigidbody chest = car.driver.chestRoot;
            Assert.True(chest.velocity.y > 0.0F && chest.velocity.z > 0.0F);
            Assert.True(chest.angularVelocity.magnitude > 0.0F);
            Assert.Equal(total, GE_GameSettings.getDistanceAllTime("herbie"), 3);
            // The leaderboard gets the distance cut down to an int, read from the last entry sent.
            Assert.Equal((int)d, GooglePlayManager.Instance.GetLeaderBoard(Data.leaderboard.distance.androidID).sent[^1].LongScore);
        }
    }

    [Fact]
    public void HerbieUsesAlternateGibsOnlyPastFiveThousandTractorNever()
    {
        foreach (var (id, from, alt) in new[] { ("herbie", 4999.0F, false), ("herbie", 4999.9F, true), ("tractor", 4999.9F, false) })
        {
            GE_PlayerCar car = start(id);
            car.distance = from;
            Host.Step(dt);
            // One frame adds between 0.1 and 1.0, so only a start of 4999.9 crosses 5000.
            Assert.Equal(from > 4999.5F, car.distance > 5000.0F);
            car.die();
            // The tractor crosses 5000 too, but still shows its normal gibs.
            Assert.Equal(alt, car.alternateGibs.activeInHierarchy);
            Assert.Equal(!alt, car.gibs.activeInHierarchy);
        }
    }

    [Fact]
    public void CarInTheUIDoesNotDriveNorMoveTreadsOrTurret()
    {
        GE_PlayerCar_Tank tank = (GE_PlayerCar_Tank)start("tank");
        // Set before any frame, so the distance, treads and turret never leave their starting
        // values.
        tank.isInUI = true;
        Vector3 from = tank.transform.position;
        steps(30);
        Assert.Equal(0.0F, tank.distance);
        Assert.Equal(from, tank.transform.position);
        Assert.Equal(0.0F, tread(tank, 0));
        Assert.Equal(0.0F, tread(tank, 1));
        Assert.Equal(Quaternion.identity, tank._turretObject.transform.rotation);

        // Five driven frames move the distance and turret before the car is frozen again.
        tank.isInUI = false;
        steps(5);
        tank.isInUI = true;
        float d = tank.distance;
        Quaternion turret = tank._turretObject.transform.rotation;
        steps(5);
        Assert.Equal(d, tank.distance);
        Assert.Equal(turret, tank._turretObject.transform.rotation);
    }
}
