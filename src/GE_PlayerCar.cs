/*
 * A car component that serves both as a template and as the clone driven in a run; isInUI, isDead
 * or replayMode freezes it with zero velocity. While driving, each frame moves it forward and adds
 * the step to distance. die ends the run: it hides the body, releases the gibs and the driver's
 * ragdoll with a push, and saves the distance.
 */
using System.Collections.Generic;
using UnityEngine;

public class GE_PlayerCar : MGBaseObject
{
    public string carDataID = string.Empty;
    public string carDisplayName = string.Empty;
    public bool includeInBuild = true;
    public bool isIntroCar;
    public bool alwaysUnlocked;
    public bool unlockedViaIAP;
    public string purchaseID = string.Empty;
    public string specialUnlockID = string.Empty;
    public string sponsorLogo = string.Empty;
    public string sponsorURL = string.Empty;

    public GameObject basePivot;
    public GameObject colliderObj;
    public GameObject w_model_fr;
    public GameObject w_model_fl;
    public float frontWheelTurnMultiplier = 1.0F;
    public GameObject gibs;
    public GameObject alternateGibs;
    public GE_Ragdoll driver;

    public float speed = 50.0F;
    public float distance;
    public bool isInUI;
    public bool isDead;
    public bool replayMode;
    public bool useAlternateGibs;
    public Vector3 velocity;
    public Vector3 _motionVec;

    public float carUIX;
    public Dictionary<string, Material> carMaterials;
    public GE_PlayerCar thumRef;
    public bool fanfareActive;
    public float fanfareTimer;
    public bool didEmitFanfareBlast;
    public float turnTableSpeed;

    public bool isOwned
    {
        get { return MGLocalStorage.getInt("ownedCar_" + carDataID, 0) == 1; }
    }

    public string getProductID()
    {
        return purchaseID;
    }

    // Drives along its heading; velocity is the frame's advance, which stays under one distance unit, so every whole distance is passed.
    public override void Update()
    {
        if (isInUI == true || isDead == true || replayMode == true)
        {
            velocity = Vector3.zero;
            return;
        }

        // At 50 units a second and a 1/60 s frame, the step is about 0.83. A 1/30 s frame would
        // give 1.67 and is capped at 0.99, so a slow frame covers less ground.
        float tStep = Mathf.Min(speed * MGTime.deltaTime, 0.99F);
        _motionVec = transform.forward * tStep;
        velocity = _motionVec;
        transform.position += _motionVec;
        distance += tStep;
    }

    public virtual void die()
    {
        isDead = true;
        velocity = Vector3.zero;
        // Hiding basePivot also hides the driver under it; the driver shows again once unparented
        // below, since only its parent was inactive.
        basePivot.SetActive(false);

        GameObject tGibs = useAlternateGibs ? alternateGibs : gibs;
        tGibs.transform.SetParent(null);
        tGibs.SetActive(true);

        driver.transform.SetParent(null);
        driver.chestRoot.AddForce(_motionVec.normalized * driver.crashForce_forward + Vector3.up * driver.crashForce_up);
        driver.chestRoot.AddTorque(transform.right * driver.crashForce_torque);

        // Each call adds the run's distance to the car's all-time total and submits a score again;
        // the score is truncated, so 123.9 goes in as 123.
        GE_GameSettings.addDistanceAllTime(carDataID, distance);
        MGGameServices.SubmitScore((int)distance, Data.leaderboard.distance.androidID);
    }
}
