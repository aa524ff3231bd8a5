/*
 * Builds every car and shared object in code when the component wakes, and keeps them as templates
 * under one inactive child, so none of them runs or renders until cloned. Cars are registered by
 * ID in loadedCars, which GE_Main clones from and getNumNormalLockedCars counts over. Other code
 * reaches this component through the static instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's templates, built in code: they sit under an inactive object, as prefabs would, and are cloned for use.
public class GE_Assets : MonoBehaviour
{
    public static GE_Assets instance;

    public Dictionary<string, GE_PlayerCar> loadedCars = new Dictionary<string, GE_PlayerCar>();
    public GameObject carCam;
    public GameObject fanfareFlare;
    public Shader fanfareShader;
    public Material mat_black;
    public Font englishFont;
    public Color color_UI_gold = new Color(1.0F, 0.78F, 0.2F);

    GameObject _templates;

    void Awake()
    {
        instance = this;
        _templates = new GameObject("templates");
        // Deactivated before any child is added, so the cars under it stay inactive: their Awake
        // and Update wait until a copy is made outside this holder.
        _templates.SetActive(false);
        _templates.transform.SetParent(transform);

        carCam = child(_templates, "carCam");
        carCam.AddComponent<Camera>();
        fanfareFlare = blankRenderer(_templates, "fanfareFlare").gameObject;
        fanfareShader = Shader.Find("Custom/Fanfare");
        mat_black = new Material(Shader.Find("Unlit/Color"));
        englishFont = new Font();

        buildCar<GE_PlayerCar_Herbie>("herbie", "Herbie").isIntroCar = true;
        buildCar<GE_PlayerCar_Tractor>("tractor", "Tractor").isIntroCar = true;

        GE_PlayerCar_Tank tTank = buildCar<GE_PlayerCar_Tank>("tank", "Tank");
        tTank.sponsorLogo = "gSponsorLogo";
        tTank.sponsorURL = "https://www.example.com/sponsor";
        // The treads and turret hang off basePivot, so die hides them along with the body.
        tTank.treadRenderers = new MeshRenderer[] { blankRenderer(tTank.basePivot, "treadL"), blankRenderer(tTank.basePivot, "treadR") };
        tTank._turretObject = child(tTank.basePivot, "turret");
        tTank.particleSystems = new ParticleSystem[] { child(tTank._turretObject, "cannon").AddComponent<ParticleSystem>() };

        GE_PlayerCar tPiggy = buildCar<GE_PlayerCar>("piggybank", "Piggy Bank");
        tPiggy.unlockedViaIAP = true;
        tPiggy.purchaseID = "piggybank";
    }

    /// <summary>
    /// Gives each car the same skeleton: a basePivot holding the body mesh and the driver ragdoll,
    /// a collider object, and two inactive gib sets that die later detaches and shows. Because the
    /// driver sits under basePivot, it hides with the body until die unparents it.
    /// </summary>
    T buildCar<T>(string inID, string inName) where T : GE_PlayerCar, new()
    {
        T tCar = child(_templates, inID).AddComponent<T>();
        tCar.carDataID = inID;
        tCar.carDisplayName = inName;
        tCar.gameObject.AddComponent<GE_InvisCollider>();
        tCar.basePivot = child(tCar.gameObject, "basePivot");
        blankRenderer(tCar.basePivot, "body");
        tCar.colliderObj = child(tCar.gameObject, "collider");
        tCar.gibs = child(tCar.gameObject, "gibs");
        tCar.gibs.SetActive(false);
        tCar.alternateGibs = child(tCar.gameObject, "alternateGibs");
        tCar.alternateGibs.SetActive(false);
        tCar.driver = child(tCar.basePivot, "driver").AddComponent<GE_Ragdoll>();
        tCar.driver.chestRoot = child(tCar.driver.gameObject, "chestRoot").AddComponent<Rigidbody>();
        loadedCars[inID] = tCar;
        return tCar;
    }

    static GameObject child(GameObject inParent, string inName)
    {
        GameObject tObj = new GameObject(inName);
        tObj.transform.SetParent(inParent.transform);
        return tObj;
    }

    // A blank mesh under the Unlit/Texture shader: the art is not part of the scripts.
    static MeshRenderer blankRenderer(GameObject inParent, string inName)
    {
        GameObject tObj = child(inParent, inName);
        tObj.AddComponent<MeshFilter>();
        MeshRenderer tRend = tObj.AddComponent<MeshRenderer>();
        tRend.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
        return tRend;
    }

    /// <summary>
    /// Counts cars the player can still earn by ordinary means: built, not sold through the store,
    /// with no special unlock, and not yet owned. Ownership is read from storage on every call, so
    /// the count follows unlockCar at once. Of the four cars built in Awake, only herbie, tractor
    /// and tank can qualify, so the result is 0 to 3.
    /// </summary>
    public int getNumNormalLockedCars()
    {
        int tCount = 0;
        foreach (GE_PlayerCar tCar in loadedCars.Values)
        {
            if (tCar.includeInBuild && tCar.unlockedViaIAP == false && tCar.specialUnlockID == string.Empty && tCar.isOwned == false)
            {
                tCount++;
            }
        }
        return tCount;
    }
}
