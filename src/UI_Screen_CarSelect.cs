using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen class built on the Thumbdrift base screen; after init the live object can be reached
/// through the static instance property.
/// </summary>
public class UI_Screen_CarSelect : UI_Screen_Thumbdrift_Base 
{
    /// <summary>
    /// Every thumbnail built for the strip, in left-to-right order; lastCarIndex and
    /// carChangeAmount refer to positions in this list.
    /// </summary>
    List<GE_PlayerCar> _cars = new List<GE_PlayerCar>();
    /// <summary>
    /// Unowned cars that the random unlock button can hand out: not IAP and without a special
    /// unlock ID. Entries are removed as they are unlocked, and an empty list hides the button.
    /// </summary>
    List<GE_PlayerCar> _lockedCars = new List<GE_PlayerCar>();
    /// <summary>
    /// Unowned intro cars; the very first unlock draws from this list instead of _lockedCars.
    /// </summary>
    List<GE_PlayerCar> _introCars = new List<GE_PlayerCar>();
    
    /// <summary>
    /// Root of the thumbnail strip; _carScrollInner under it is the part that slides horizontally.
    /// </summary>
    MGBaseObject _carParent;
    MGBaseObject _carScrollInner;

    /// <summary>
    /// Static so it survives between screen instances; it is set through setBackClass before
    /// opening, and handleBack clears it once it has been used.
    /// </summary>
    static Type _backClass;

    /// <summary>
    /// Display name of the large car that is currently built; Update compares the centred
    /// thumbnail's name against it to decide when to rebuild.
    /// </summary>
    string _currentDisplayedName = string.Empty;

    /// <summary>
    /// Fanfare timing in seconds: the blast fires once fanfareTimer passes 1.25, the glow fades
    /// over the next 0.6, and the sheen sweep starts at 80% of the glow time and runs for 1.33.
    /// </summary>
    float _fanfareThreshold = 1.25F;
    float _fanfareGlowDuration = 0.6F;
    float _fanfareSheenDuration = 1.33F;

    MGTextField _numCoins;
    GE_PlayerCar _currentCar;

    string _selectedCarString = string.Empty;

    /// <summary>
    /// X offset of the last thumbnail; Update clamps the scroll position to the range from minus
    /// this value minus 25 up to 25.
    /// </summary>
    float _carStackMax;
    float _carPositionCurrent;//internal mechanics
    float _carPositionTarget;//external mechanics

    /// <summary>
    /// Seconds since the centred car last changed or the large car was last built; a new large car
    /// is only built after 0.5 s of this.
    /// </summary>
    float _largeformCarTimer;

    /// <summary>
    /// Set when the first car is unlocked through the random button; while it is true, Update keeps
    /// the unlock button hidden.
    /// </summary>
    bool _autoExitOnFirstCar = false;
    float _autoExitTimer = 0.0F;
    MGTextField _largeCarName;
    MGBaseObject _lockIcon;

    MGBaseObject _sponsorLogo;
    /// <summary>
    /// Stops handlePurchase from starting a second store transaction before purchaseCallback resets
    /// this flag.
    /// </summary>
    bool _iapInProgress;

    MGBaseObject _purchaseBtn;
    string _pendingPurchaseID = string.Empty;
    /// <summary>
    /// Set when the store reports the purchase as deferred; it hides the purchase button and adds
    /// an approval popup when the purchase finally succeeds.
    /// </summary>
    bool _waitingForPurchaseApproval = false;
    MGBaseObject _fanfareFlare;

    /// <summary>
    /// Strip drag state: the last touch position, the per-move delta, and a smoothed delta that
    /// keeps going as momentum after release.
    /// </summary>
    Vector3 _lastDragPos;
    Vector3 _currentDragDiff;
    Vector3 _falloffDragDiff;
    bool _carDragEngaged;

    /// <summary>
    /// The same set for drags in the upper area, which spin the large car instead of scrolling;
    /// _carDragTotal sums the x movement so a tap can be told apart from a drag.
    /// </summary>
    Vector3 _lastDragPos_Car;
    Vector3 _currentDragDiff_Car;
    Vector3 _falloffDragDiff_Car;
    bool _carDragEngaged_Car;
    float _carDragTotal;

    /// <summary>
    /// Counts down every frame; while it is positive, snapping to the nearest car is held off so
    /// that a scroll started from code can run first.
    /// </summary>
    float _autoScrollTimer;
    /// <summary>
    /// Snap strength. It is reset to 0 while dragging and rises by 0.02 per frame up to 1 after
    /// release, so snapping fades in over 50 frames.
    /// </summary>
    float _correctionVel;

    /// <summary>
    /// Tap-to-jump on a thumbnail is armed on touch down and disarmed once the strip drag has added
    /// up to more than 25 units.
    /// </summary>
    bool _thumbjumpArmed;
    float _thumbJumpDisengage;

    /// <summary>
    /// Makes Update rebuild the large car and its widgets even when the centred car's name has not
    /// changed, for example after an unlock or a purchase.
    /// </summary>
    bool _rebuildSelectedCarDisplay;
    
    MGBaseObject _odometerBase;
    MGTextField _milesInCar;
    MGBaseObject _distIcon;
    MGTextField _freeCarTextTitle, _freeCarTextTime;

    MGBaseObject _carCam;

    /// <summary>
    /// Delay before a freshly built large car starts drifting in; _timeToStartDrifting counts down
    /// from this value.
    /// </summary>
    float _timeWaitUntilDrift = 0.01F;

    /// <summary>
    /// Lerp rate for the large car's drift into place; it is rolled again between the min and max
    /// on every build.
    /// </summary>
    float _driftInSpeed = 12.0F;
    float _driftInSpeed_Min = 5.0F;
    float _driftInSpeed_Max = 8.0F;

    float _timeToStartDrifting;

    /// <summary>
    /// Seconds without a touch before an owned large car starts spinning on its own.
    /// </summary>
    float _timeWaitUntilTurntableStarts = 3.0F;
    float _timeSinceLastTouch;

    /// <summary>
    /// Index in _cars of the thumbnail that was centred last; carChangeAmount is the signed step
    /// from the previous one and is positive when moving to a later car.
    /// </summary>
    int lastCarIndex;
    int carChangeAmount;
    /// <summary>
    /// Yaw the large car turns to at the end of its drift-in; Update sets -120 after a move to a
    /// later car and -240 otherwise.
    /// </summary>
    float rotationPoint = -240.0F;

    MGBaseObject _btnBuyRandomRandomCarLabel;
    MGButton _btnBuyRandomThing;
    MGBaseObject _btnBuyRandomThingCoinIcon;

    MGButton _btnSponsor;

    /// <summary>
    /// Invisible tap target over the centre that calls handleCarSelect; Update enables it only when
    /// the centred car is owned.
    /// </summary>
    MGBaseObject _btnSelectInvis;


    static UI_Screen_CarSelect _instance = null;
    public override void init()
    {
        base.init();
        _instance = this;
    }

    public static UI_Screen_CarSelect instance
    {
        get { return(_instance); }
    }

    /// <summary>
    /// Builds the screen: global shader values, the car camera, the odometer, and one thumbnail per
    /// eligible car. It then either runs the tutorial first unlock and returns early, or creates
    /// the coin counter, the free-car timer and the unlock button.
    /// </summary>
    protected override void createScreenArrangement()
    {
        base.createScreenArrangement();
        
        _btnBuyRandomRandomCarLabel = null;
        _btnBuyRandomThingCoinIcon = null;
        
        Debug.Log("GE_GameSettings.carCostIncrease: "+ GE_GameSettings.carCostIncrease);

        createBackBtn();

        // Pins these global shader values to 1 for this screen.
        Shader.SetGlobalFloat("_E_LUMA_FG",1f);
        Shader.SetGlobalFloat("_E_LUMA_BG",1f);
        Shader.SetGlobalFloat("_FOG_LUMA",1f);
        Shader.SetGlobalFloat("_SUN_EXPOSURE",1f);

        _carParent = createObj("carParent");
        _carParent.transform.parent = transform;

        _carScrollInner = createObj("carScrollInner");
        _carScrollInner.transform.parent = _carParent.transform;

        // Running x offset for thumbnails; each car that is placed moves it on by 175.
        float tOff = 0.0F;
        // Destroys thumbnails from an earlier arrangement before the lists are cleared, so a
        // rebuild does not leave old models in the scene.
        foreach(MGBaseObject ob in _cars)
        {
            ob.destruct();
        }

        foreach(MGBaseObject ob in _lockedCars)
        {
            ob.destruct();
        }

        _cars.Clear();
        _lockedCars.Clear();
        _introCars.Clear(); 

        // Camera for the large car, raised and pulled back from the strip, with its far plane
        // widened to 10000.
        _carCam = createObj(GE_Assets.instance.carCam);
        _carCam.GetComponent<Camera>().farClipPlane = 10000.0F;
        _carCam.y = _carParent.y + 1285.0F;
        _carCam.z = _carParent.z - 1500.0F;
        
        // Odometer group: an empty text that parents the miles text and its icon, so hiding or
        // destroying it removes all three.
        _odometerBase = createText(string.Empty,Color.white);
        _odometerBase.y += bottomBorder / 3.35F;

        _milesInCar = createText("0",MGTextField.hAlign.left,MGTextField.vAlign.center,Color.white,GE_Assets.instance.englishFont,42);
        _milesInCar.y += _odometerBase.y - _odometerBase.h2 - 50.0F;
        _milesInCar.alignment = MGTextField.hAlign.right;
        _milesInCar.alignment = MGTextField.hAlign.left;
        _milesInCar.uText.alignment = TextAnchor.MiddleLeft;
        _milesInCar.transform.SetParent(_odometerBase.transform);

        _distIcon = createSprite("gIconOdometer");
        _distIcon.s *= 0.3F;
        _distIcon.transform.position = _milesInCar.transform.position;
        // Places the odometer icon to the left of the miles text along the slanted UI axis, half
        // the icon's width plus 21 units away.
        _distIcon.transform.position += MGUIScreenBase.slantForward * -(_distIcon.w2 + 21.0F);
        _distIcon.y -= 2.0F;
        _distIcon.transform.parent = _odometerBase.transform;
        
        _odometerBase.visible = false;//start out false until we determine distance drive in selected car

        string tAllSkins = string.Empty;

        // Builds one thumbnail for each loaded car that is in the build. IAP cars are skipped
        // before the first unlock and while the store is not ready.
        foreach(KeyValuePair<string,GE_PlayerCar> kvp in GE_Assets.instance.loadedCars)
        {
            Transform t = kvp.Value.transform;
            GE_PlayerCar ot = t.GetComponent<GE_PlayerCar>();
            if (ot.includeInBuild == false)
                continue;
        
            if(ot.unlockedViaIAP == true && MGLocalStorage.getInt("didUnlockFirstCar",0) == 0)
                continue;//not involved yet, so don't need to build it

            if(ot.unlockedViaIAP == true && MGIAP.isStoreReady == false)
                continue;

            tAllSkins += tAllSkins.Length > 0 ? "," + ot.carDataID : ot.carDataID;
                    

            // Creates a UI copy of the car asset. Its collider object is switched off and the
            // invisible collider component is removed, so it only works as a tappable thumbnail.
            GE_PlayerCar tGEP = createObj<GE_PlayerCar>(t);

            if (tGEP.colliderObj != null) 
                tGEP.colliderObj.SetActive(false);                                                                      

            // Thumbnail taps go to handleCarThumbSelect on every phase, because that handler needs
            // both the down and the up.
            setObjectInteraction(tGEP,handleCarThumbSelect,MGUIInteraction.interactionPhase.all,3.25F);
            
            Destroy(tGEP.gameObject.GetComponent<GE_InvisCollider>());//the built cars all had these so they could have collision. we want these guys to be ui, so we dump that.

            tGEP.isInUI = true;                                                   

            // Example: the third included car gets x = 350 and carUIX = 350. _carStackMax ends up
            // as the offset of the last car.
            tGEP.x = tOff;                      
            _carStackMax = tOff;

            // When no car ID is passed in, the strip starts centred on the saved selected car by
            // scrolling the inner root to minus that car's offset.
            if(customInputVal == string.Empty)
            {
                if(tGEP.carDataID == GE_GameSettings.selectedCar)
                {
                    _carPositionTarget = -tOff;
                    _carPositionCurrent = -tOff;
                }
            }

            tGEP.carUIX = tOff;
            tOff += 175.0F;

            tGEP.y = bottomBorder + 290.0F;           
            tGEP.z = _bg.z - 100.0F;
            tGEP.s = 6.0F;          
            tGEP.basePivot.transform.localPosition = Vector3.zero;


            // The piggybank IAP car gets an "X2" badge with two coin icons beside its thumbnail.
            // The badge is parented to the scrolling root so it moves with the strip.
            if(tGEP.unlockedViaIAP == true)
            {
                switch(tGEP.getProductID())
                {
                    case "piggybank":
                    {
                        MGTextField tExtra = createText("X",MGTextField.hAlign.center,MGTextField.vAlign.bottom, GE_Assets.instance.color_UI_gold,GE_Assets.instance.englishFont,36,rightBorder * 1.25F);
                        tExtra.transform.position = tGEP.transform.position + slantForward * (tExtra.w2 + 5.0F) + new Vector3(-8.0F,12.0F,-25.0F);
                        tExtra.y += 25.0F;
                        tExtra.z = -100.0F;
                        tExtra.transform.SetParent(_carScrollInner.transform);

                        MGTextField tQ = createText("2",MGTextField.hAlign.center,MGTextField.vAlign.bottom,Color.white,GE_Assets.instance.englishFont,44,rightBorder * 1.25F);
                        tQ.transform.position = tExtra.transform.position + slantForward * (tQ.w2 + tExtra.w2) + new Vector3(0.0F,6.0F,0.0F);
                        tQ.transform.SetParent(_carScrollInner.transform);

                        MGBaseObject shp = createSprite("gCoinIcon");
                        shp.s = 0.3F;
                        shp.transform.position = tQ.transform.position + slantForward * (tQ.w2 + shp.w2 - 5.0F) + new Vector3(0.0F,-5.0F,0.0F);
                        shp.z -= 50.0F;
                        shp.transform.SetParent(_carScrollInner.transform);

                        MGBaseObject shp2 = createSprite("gCoinIcon");
                        shp2.s = 0.3F;
                        shp2.x = shp.x + shp.w2 + 2.0F;
                        shp2.y = shp.y + 10.0F;
                        shp.z -= 52.0F;
                        shp2.transform.SetParent(_carScrollInner.transform);
                    }   
                    break;
                }       
            }

            // Unowned cars with a special unlock ID show a question mark over their thumbnail.
            if(tGEP.specialUnlockID != string.Empty && tGEP.isOwned == false)
            {                
                MGBaseObject shp = createSprite("gQuestionMark");               
    
                shp.transform.position = tGEP.transform.position;
                shp.s = 0.2F;
                shp.y += 25.0F;
                shp.z = -100.0F;
                shp.transform.SetParent(_carScrollInner.transform);
            }
            


            // Unowned cars are sorted into the unlock pools and blacked out. Each renderer using
            // the Unlit/Texture shader keeps its original material in carMaterials, keyed by game
            // object name, and is given the shared black material.
            if(tGEP.isOwned == false)
            {   
                if(tGEP.unlockedViaIAP == false && tGEP.specialUnlockID == string.Empty)
                    _lockedCars.Add(tGEP);

                if(tGEP.isIntroCar == true)
                    _introCars.Add(tGEP);

                if(tGEP.carMaterials == null)
                    tGEP.carMaterials = new Dictionary<string,Material>();

                MeshRenderer[] tRenderers = tGEP.GetComponentsInChildren<MeshRenderer>();
                foreach(MeshRenderer tRend in tRenderers)
                {
                    if(tRend.material.shader == Shader.Find("Unlit/Texture"))
                    {          
                        // Only the first renderer with a given name is stored, so renderers that
                        // share a name all get that one material back when restored.
                        if(!tGEP.carMaterials.ContainsKey(tRend.gameObject.name))
                        {
                            tGEP.carMaterials.Add(tRend.gameObject.name,tRend.sharedMaterial); 
                        }       
                        tRend.sharedMaterial = GE_Assets.instance.mat_black; 
                    }
                }
            }
    
            // The camera is aimed once, at a point 750 above the first thumbnail.
            if(_cars.Count < 1)
            {
                _carCam.transform.LookAt(tGEP.transform.position + new Vector3(0.0F,750.0F,0.0F));
            }
            _cars.Add(tGEP);
            
            _carParent.transform.rotation = Quaternion.identity;

            // Parents the car under the scrolling root and moves its whole hierarchy to the MGUI
            // layer.
            tGEP.transform.parent = _carScrollInner.transform;
            MGTools.recursiveLayerChange(tGEP.transform,"MGUI");
        }

        // Zero-alpha sprite that serves only as the tap area for choosing the centred car.
        _btnSelectInvis = createSprite("gCoinIcon");
        MGMeshUtil.setMeshColor(_btnSelectInvis,new Color(1.0F,0.0F,0.0F,0.0F),false,false);
        changeMaxAlphaOnObj(_btnSelectInvis,0.0F);
        _btnSelectInvis.s = 2.0F;
        _btnSelectInvis.z = -50.0F;
        setObjectInteraction(_btnSelectInvis,handleCarSelect,MGUIInteraction.interactionPhase.all,2.0F);       
        
        // Before the first unlock, the screen grants an intro car straight away through
        // buyRandomThing, hides the strip and makes back lead to the main menu. Returning here
        // leaves _numCoins null, and that is what isFirstUnlockTutorialMode checks.
        if(MGLocalStorage.getInt("didUnlockFirstCar",0) == 0)
        {            
            buyRandomThing(null);
            _carScrollInner.gameObject.SetActive(false);
            _carScrollInner.transform.parent.gameObject.SetActive(false);

            _odometerBase.visible = false;
            _backClass = typeof(UI_Screen_MainMenu);
            return;
        }
        else
        {
             _odometerBase.visible = true;
        }

        // Marker sprite at the strip's centre, where the selected thumbnail comes to rest.
        MGBaseObject starter = createSprite("gCarTarget");
        starter.y = bottomBorder + 300.0F;
        starter.s = 0.65F;

        foreach(GE_PlayerCar tcar in _cars)
        {
            tcar.transform.rotation = Quaternion.identity;
        }

        // Applies the start position chosen in the build loop before the first Update runs.
        _carScrollInner.transform.localPosition = new Vector3(_carPositionCurrent,_carScrollInner.transform.localPosition.y,_carScrollInner.transform.localPosition.z);
    
    
        _numCoins = createText(GE_GameSettings.numCoins.ToString("n0"),MGTextField.hAlign.right,MGTextField.vAlign.center,null,GE_Assets.instance.englishFont,64);           
        _numCoins.x = rightBorder - 25.0F;
        _numCoins.y = MGUIScreenBase.topBorder - 88.0F;
        
        MGBaseObject miniCoins = createSprite("gCoinIcon");
        miniCoins.s = 0.75F;
        miniCoins.transform.position = _numCoins.transform.position - MGUIScreenBase.slantForward * (_numCoins.w + 10.0F + miniCoins.w2);

        // The free-car countdown texts exist only if normal locked cars remain and the timer
        // service reports OK; Update hides them when either condition stops holding.
        if(GE_Assets.instance.getNumNormalLockedCars() > 0 && GE_Timer.instance.statusOk())
        {
            _freeCarTextTitle = createText(GE_CopyDeck.FreeCar,MGTextField.hAlign.left,MGTextField.vAlign.center,GE_Assets.instance.color_UI_gold,null,26);           
            _freeCarTextTitle.x = leftBorder + 25.0F;
            _freeCarTextTitle.y = MGUIScreenBase.topBorder - 188.0F;
        
            _freeCarTextTime = createText(" ",MGTextField.hAlign.left,MGTextField.vAlign.center,null,GE_Assets.instance.englishFont,56);           
            _freeCarTextTime.x = leftBorder + 25.0F;
            _freeCarTextTime.y = _freeCarTextTitle.y - _freeCarTextTitle.h2 - _freeCarTextTime.h2 + 10.0F;
        }

        string tBuyThing = string.Empty;        
        if(MGLocalStorage.getInt("didUnlockFirstCar",0) == 0)
        {          
            tBuyThing = GE_CopyDeck.UnlockCar;
        }        

        // Sets the default font size to 64 for the button label only; the old size is restored
        // once the label has been sized.
        int ogFontSize = MGTextField.defaultFontSize;
        MGTextField.defaultFontSize = 64;

        animatedUIEnabledOnNewObjects = false;
        Debug.Log("CREATE THE RANDOM THING BUTTON");
        // Update fills in the label text every frame with either the price or the free-car text.
        _btnBuyRandomThing = createLabeledButtonSprite(tBuyThing,"gBtnMedWhite",buyRandomThing,string.Empty,-1,1.30F);
        _btnBuyRandomThing.label.uText.font = GE_Assets.instance.englishFont;
        _btnBuyRandomThing.label.setColor(Color.black);
        animatedUIEnabledOnNewObjects = true;

        _btnBuyRandomThing.y = bottomBorder + _btnBuyRandomThing.h2 + 25.0F;
        _btnBuyRandomThing.s = 1.1f;
        _btnBuyRandomThing.z = _bg.z - 5.0F;
        ScaleTextFitObject(_btnBuyRandomThing.label,_btnBuyRandomThing,0.85F,0.45F);

        // Scales the label so its width is at most 75% of the button, and never enlarges it.
        // Example: a 400-wide button and a 600-wide label give a scale of 0.5.
        float tRat = (_btnBuyRandomThing.w/_btnBuyRandomThing.label.w) * 0.75F;
        if(tRat > 1.0F)
        {
            tRat = 1.0F;
        }

        _btnBuyRandomThing.label.s = tRat;
        MGTextField.defaultFontSize = ogFontSize;


        // Dims the button and shows frame 2 when the player's coins do not cover a car.
        if(GE_GameSettings.numCoins < GE_GameSettings.carCost)
        {
            changeTargetFadeColorOnObj(_btnBuyRandomThing,new Color(1.0F,1.0F,1.0F,0.25F));
        }

        changeTargetFadeColorOnObj(_btnBuyRandomThing.label,Color.black);

        if(GE_GameSettings.numCoins < GE_GameSettings.carCost)
        {
            _btnBuyRandomThing.setCurrentFrame(2);
        }

        // A car ID passed as custom input scrolls the strip to that car and unlocks it if needed,
        // with the fanfare and the reveal sound. It also marks the first unlock as done.
        if(customInputVal != string.Empty)
        {   
            GE_PlayerCar tCar = null;
            foreach(GE_PlayerCar car in _cars)
            {
                if(customInputVal == car.carDataID)
                {
                    tCar = car;
                }
            }

            if(tCar != null)
            {
                _carPositionTarget = -tCar.carUIX;
                _falloffDragDiff = Vector3.zero;
                _autoScrollTimer = 1.0F;

                MGLocalStorage.setInt("didUnlockFirstCar",1);

                if(tCar.isOwned == false)
                {
                    GE_GameSettings.unlockCar(tCar.carDataID);
                    GE_GameSettings.numCarsOwned++;
                    SetAchievementCarsOwned();
                     
                    // Removed from the random pool so the same car cannot be drawn again.
                    if(_lockedCars.Contains(tCar))
                    {
                        _lockedCars.Remove(tCar);
                    }     

                    if(tCar.thumRef != null)
                        tCar.thumRef.fanfareActive = true;

                    tCar.fanfareActive = true;
                    tCar.fanfareTimer = 0.0F;

                    MGSoundManager.instance.playSoundByName("carRevealAnticipation",1.2F,1.0F);
                }
            }
        }
	}

    /// <summary>
    /// Clears the auto-exit flag, may show the rating prompt after a delay, and rechecks the
    /// owned-car achievements.
    /// </summary>
    public override void openScreen()
    {
        _autoExitOnFirstCar = false;
        base.openScreen();

        if(GE_GameSettings.canAskRating == true)
            StartCoroutine(DisplayRateMeDialog());

        SetAchievementCarsOwned();
	}    

    void handleSponsorLinkout(MGUIInteraction uii)
    {
        GE_Analytics.Linkout("sponsorLink");
        Application.OpenURL(uii.stringVal);
    }

    /// <summary>
    /// Records the screen that handleBack should return to; call this before opening this screen.
    /// </summary>
    public static void setBackClass<T>() where T : UI_Screen_Thumbdrift_Base
    {
        _backClass = typeof(T);
    }

    /// <summary>
    /// Goes to the stored back screen once, if one is set and it is not this screen, then clears it
    /// so the next back defaults to level select.
    /// </summary>
    override protected void handleBack(MGUIInteraction uii = null)
    {
        if(_backClass != null)
        {
            Debug.Log("backclass vs thisclass  " + _backClass.ToString() + " VS " + GetType().ToString());
        }
        
        if(_backClass != null && _backClass != GetType())
        {
            
            MGMenuSystem.instance.openUIScreen(_backClass,string.Empty);
			_backClass = null;
        }
        else
        {
            MGMenuSystem.instance.openUIScreen<UI_Screen_LevelSelect>();
        }
    }

    /// <summary>
    /// Tap on a thumbnail. Down arms the jump. Up, if still armed, selects the car when it is the
    /// one already shown large; otherwise it scrolls the strip to centre that car and holds off
    /// snapping for a second.
    /// </summary>
    void handleCarThumbSelect(MGUIInteraction uii)
    {
        if(uii.currentPhase == MGUIInteraction.interactionPhase.down)
        {
            _thumbjumpArmed = true;
            _thumbJumpDisengage = 0.0F;
        }

        if(uii.currentPhase == MGUIInteraction.interactionPhase.up && _thumbjumpArmed == true)
        {               
            GE_PlayerCar tCar = (GE_PlayerCar)uii.parentObj;           

            if(_currentCar != null && tCar.carDataID == _currentCar.carDataID)
            {
                handleCarSelect(uii);
            }
            else
            {
                _carPositionTarget = -tCar.carUIX;
                _falloffDragDiff = Vector3.zero;
                _autoScrollTimer = 1.0F;
            }
            _thumbjumpArmed = false;
        }
    }

    /// <summary>
    /// Converts the touch's screen y to UI units centred on zero: (y / height - 0.5) * 2 *
    /// topBorder. Example: y = 250 on a 1000-high screen gives -0.5 * topBorder. Touches below
    /// bottomBorder + 425 drag the strip and the rest drag the large car; in tutorial mode every
    /// touch goes to the large car.
    /// </summary>
    public override bool handleDown(int tID,Vector3 tPosition)
    {
        bool tRetVal = base.handleDown(tID,tPosition);

        _carDragTotal = 0.0F;

        float tDropNormal = (tPosition.y/Screen.height);
        float tSize = (tDropNormal - 0.5F) * (topBorder * 2.0F);

        if(tSize < bottomBorder + 425.0F && isFirstUnlockTutorialMode == false)
        {
            _lastDragPos = tPosition;
            _currentDragDiff = Vector3.zero;
            _carDragEngaged = true;
        }
        else
        {
            _lastDragPos_Car = tPosition;
            _currentDragDiff_Car = Vector3.zero;
            _carDragEngaged_Car = true;
        }

        _timeSinceLastTouch = 0.0F;

        return tRetVal;
    }

    /// <summary>
    /// Each move stores the delta since the last position and moves the smoothed delta halfway
    /// towards it. The car-drag total grows by five times each x delta, so handleCarSelect rejects
    /// a tap once the net rightward movement reaches 2 units.
    /// </summary>
    public override bool handleMoved(Vector3 tVec,int tID,Vector3 tPosition)
    {                
        base.handleMoved(tVec,tID,tPosition);
   

        if(_carDragEngaged == true && isFirstUnlockTutorialMode == false)
        {
            _currentDragDiff = (tPosition - _lastDragPos);
            _lastDragPos = tPosition;
            _falloffDragDiff += (_currentDragDiff - _falloffDragDiff) * 0.5F;
        }   

        if(_carDragEngaged_Car == true)
        {
            _currentDragDiff_Car = tPosition - _lastDragPos_Car;
            _lastDragPos_Car = tPosition;
            _falloffDragDiff_Car += (_currentDragDiff_Car - _falloffDragDiff_Car) * 0.5F;            
            _carDragTotal += _currentDragDiff_Car.x * 5.0F;
        }

        // Thumb jump is cancelled once the summed strip movement exceeds 25, so a tap with little
        // movement still fires.
        _thumbJumpDisengage += _currentDragDiff.magnitude;
        if(_thumbJumpDisengage > 25.0F)
        {
            _thumbjumpArmed = false;
        }
        
        return(false);
    }

    /// <summary>
    /// Release ends both drags, but in tutorial mode the strip flag is left as it is.
    /// </summary>
    public override bool handleUp(int tID,Vector3 tPosition)
    {
        bool tRetVal = base.handleUp(tID,tPosition);
        _carDragTotal = 0.0F;
        _carDragEngaged_Car = false;
        if(isFirstUnlockTutorialMode == false)
            _carDragEngaged = false;

        return(tRetVal);
    }

    /// <summary>
    /// Adds 10 coins and opens the full-screen ad with "reward", returning to this screen type
    /// afterwards.
    /// </summary>
    void earnCoins(MGUIInteraction uii)
    {
        UI_Screen_FullScreenAd.followUpScreen = this.GetType();
        GE_GameSettings.addCoins(10);
        MGMenuSystem.instance.openUIScreen<UI_Screen_FullScreenAd>("reward");
    }

    /// <summary>
    /// Unlocks a random car. Payment is chosen in this order: the first unlock is free and drawn
    /// from the intro pool, then an elapsed freebie timer, then coins; with none of these it
    /// returns without changes. The chosen car is found in _cars, the large display is torn down
    /// for a rebuild, the car is marked owned and removed from the pool, and the strip scrolls to
    /// it with the fanfare started.
    /// </summary>
    void buyRandomThing(MGUIInteraction uii)
    {
        if(_lockedCars.Count < 1)
        {
            return;
        }

        // A null interaction means a direct call from code; button presses act only on release.
        if(uii == null || uii != null && uii.currentPhase == MGUIInteraction.interactionPhase.up)
        {   
            if(_lockedCars.Count > 0)
            {
                // Draws the default choice from the locked pool; the first-unlock branch replaces
                // it.
                string tCarID = MGTools.getRandomElementFromList<GE_PlayerCar>(_lockedCars,false).carDataID;

                // The first unlock swaps the draw for an intro car and costs nothing.
                if(MGLocalStorage.getInt("didUnlockFirstCar",0) == 0)
                {
                    tCarID = MGTools.getRandomElementFromList<GE_PlayerCar>(_introCars,false).carDataID;
                }
                else if(GE_GameSettings.timeTilFreebie.TotalSeconds <= 0 && GE_Timer.instance.statusOk())
                {
                    // An elapsed freebie timer, with the timer service OK, makes this unlock free;
                    // the freebie is claimed and its notification is requested.
                    GE_GameSettings.claimFreebie();
                    MGNotifications.TryInitialize(GE_GameSettings.SetNotificationFreebie);

                    GE_Analytics.ClaimFreeCar(GE_GameSettings.numCarsOwned);
                    SetAchievementBuyCar(true);
                }
                else if(GE_GameSettings.numCoins >= GE_GameSettings.carCost)
                {
                    GE_GameSettings.spendCoins(GE_GameSettings.carCost);
                    _numCoins.setString(GE_GameSettings.numCoins.ToString("n0"));

                    GE_Analytics.PurchaseCarWithCoins(GE_GameSettings.numCarsOwned);
                    GE_Analytics.SpendCoins(GE_GameSettings.carCost,"Random Car");

                    SetAchievementBuyCar(false);
                }
                else
                {
                    Debug.LogWarning("@@@ NOT ENOUGH COINS -- notify here");
                    return;
                }

                foreach(GE_PlayerCar tgep in _cars)
                {
                    if(tgep.carDataID == tCarID)
                    {
                        if(_largeCarName != null)
                        {
                            _largeCarName.destruct();
                        }
        
                        if(_lockIcon != null)
                        {
                            _lockIcon.destruct();
                        }
        
                        if(_sponsorLogo != null)
                        {
                            _sponsorLogo.destruct();
                        }
        
                        if(_odometerBase != null)
                        {
                            _odometerBase.destruct();
                        }
                                
                        _rebuildSelectedCarDisplay = true;
                                                
                        // On the first unlock the button is hidden, the flag is saved, the car
                        // becomes the selected car and auto-exit is set.
                        if(MGLocalStorage.getInt("didUnlockFirstCar",0) == 0)
                        {
                            if(_btnBuyRandomThing != null)
                                _btnBuyRandomThing.gameObject.SetActive(false);

                            MGLocalStorage.setInt("didUnlockFirstCar",1);
                            GE_GameSettings.selectedCar = tgep.carDataID;

                            _autoExitOnFirstCar = true;
                        }
                        
                        GE_GameSettings.unlockCar(tCarID);
                        GE_GameSettings.numCarsOwned++;    
                        SetAchievementCarsOwned();
                        _lockedCars.Remove(tgep);
        
                        // Scrolls to the new car and clears momentum; the 1 s auto-scroll timer
                        // stops snapping from fighting the scroll.
                        _carPositionTarget = -tgep.carUIX;
                        _falloffDragDiff = Vector3.zero;
                        _autoScrollTimer = 1.0F;
        
                        tgep.fanfareActive = true;
                        tgep.fanfareTimer = 0.0F;
        
                        MGSoundManager.instance.playSoundByName("carRevealAnticipation",1.0F,1.0F);
                        break;
                    }
                }
            }
        }    
    }

    /// <summary>
    /// Adds 2000 coins on release and reopens the screen so the counters show the new total.
    /// </summary>
    void handleSecretCoinBoost(MGUIInteraction uii)
    {
        if(uii.currentPhase == MGUIInteraction.interactionPhase.up)
        {
            GE_GameSettings.addCoins(2000);
            closeScreen();
            openScreen();
        }
    }

    /// <summary>
    /// Chooses the centred car on release if the upper-area drag stayed under the tap threshold. An
    /// empty _selectedCarString, meaning the centred car is not owned, does nothing. It goes to the
    /// tutorial level if that has not been played, and to level select otherwise.
    /// </summary>
    void handleCarSelect(MGUIInteraction uii = null)
    {

        Debug.Log("clicked car select");
        if(uii.currentPhase == MGUIInteraction.interactionPhase.up && _carDragTotal < 10.0F)
        {
            Debug.Log("if(uii.currentPhase");
            if(_selectedCarString == string.Empty)
            { 
                return;
            }

            Debug.Log("_selectedCarString "+_selectedCarString);

            GE_GameSettings.selectedCar = _selectedCarString;


            if(GE_GameSettings.hasPlayedTutorial == false)
            {
                GE_Main.instance.startLevel(LEVEL_TYPE.tutorial);
            }
            else
            {
                MGMenuSystem.instance.openUIScreen<UI_Screen_LevelSelect>();
            }
        }   
    }

    /// <summary>
    /// Starts a store purchase for the product ID carried by the button's interaction, and ignores
    /// taps while another purchase is pending. The button is dimmed and purchaseCallback stays
    /// subscribed until a final state arrives.
    /// </summary>
    void handlePurchase(MGUIInteraction uii)
    {
        if(_pendingPurchaseID != string.Empty)
            return;

        if(_iapInProgress == true)
            return;

        MGMeshUtil.setMeshColor(_purchaseBtn,new Color(1.0F,1.0F,1.0F,0.5F),false,false);

        _iapInProgress = true;
        _pendingPurchaseID = uii.stringVal;
        Debug.Log("handlePurchase() > _pendingPurchaseID: " + _pendingPurchaseID + " uii.stringVal: " + uii.stringVal);
        GE_Analytics.PurchaseBegin(_pendingPurchaseID);
        MGIAP.TransactionComplete += purchaseCallback;
        MGIAP.purchaseItem(_pendingPurchaseID);
    }

    /// <summary>
    /// Handles the store result. Failed and succeeded unsubscribe; deferred keeps listening and
    /// records that approval is awaited. On success, every car whose purchaseID matches the pending
    /// ID is unlocked, counted, reported and given back its stored materials. After any state, the
    /// button alpha, the pending ID and the in-progress flag are reset.
    /// </summary>
    public void purchaseCallback(IAP_GENERIC_STATE inState,string productID)
    {
        Debug.Log("CarSelect > purchaseCallbck > inState: " + inState + " / productID: " + productID + " _pendingPurchaseID: " + _pendingPurchaseID);
        switch(inState)
        {
            case IAP_GENERIC_STATE.failed:
            {
                MGIAP.TransactionComplete -= purchaseCallback; 
            }
            break;      

            case IAP_GENERIC_STATE.deferred:
            {
                Debug.Log("pending purchase -- handle deferred callback");
                _waitingForPurchaseApproval = true;
            }
            break;

            case IAP_GENERIC_STATE.succeeded:
            {
                Debug.Log("CarSelect > purchaseCallbck > succeeded > _pendingPurchaseID: " + _pendingPurchaseID);
                if(_waitingForPurchaseApproval == true)
                {
                    MGNotifications.ShowOSNativePopup("Purchase was approved","Content ready to use.");
                }

                MGIAP.TransactionComplete -= purchaseCallback; 

                GE_GameSettings.setItemPurchaseded(productID);
                _rebuildSelectedCarDisplay = true;

                foreach(GE_PlayerCar car in _cars)
                {
                    if(_pendingPurchaseID != string.Empty && car.purchaseID == _pendingPurchaseID)
                    {              
                        GE_GameSettings.hasPurchasediAP(car.getProductID());
                        GE_GameSettings.selectedCar = _pendingPurchaseID;

                        GE_GameSettings.unlockCar(car.carDataID);
                        GE_GameSettings.numCarsOwned++;                     

                        SetAchievementCarsOwned();

                        GE_Analytics.PurchaseCarWithIAP(car.carDataID,GE_GameSettings.numCarsOwned);
                        GE_Analytics.PurchaseEnd(inState.ToString(),MGIAP.getDisplayName(productID),"Car",MGIAP.getUnformattedPrice(productID),productID);

                        MeshRenderer[] tRenderers = car.GetComponentsInChildren<MeshRenderer>();
                        foreach(MeshRenderer tRend in tRenderers)
                        {                             
                            // Looks up the original material by renderer name; renderers with no
                            // stored entry keep their current material.
                            Material tm = (car.carMaterials != null && car.carMaterials.ContainsKey(tRend.gameObject.name) ? car.carMaterials[tRend.gameObject.name] : null);
                            if(tm != null)
                            {
                                tRend.material = tm;
                            }
                        }
                        
                    }
                }
            }
            break;
        }

        MGMeshUtil.setMeshColor(_purchaseBtn,new Color(1.0F,1.0F,1.0F,1.0F),false,false);
        _pendingPurchaseID = string.Empty;
        _iapInProgress = false;
    }




    /// <summary>
    /// Builds the large model for the centred thumbnail after tearing down the previous model and
    /// its widgets. Owned cars start far off to one side and Update drifts them in; unowned ones
    /// appear in place facing -120. It then builds the name, the lock or question icon, the
    /// odometer and the purchase button as the ownership state requires, and aims the car camera.
    /// </summary>
    void buildLargeFormCar(Transform inTransform,GE_PlayerCar thumbRef)
    {        
        _largeformCarTimer = 0.0F;

        if(_largeCarName != null)
        {
            _largeCarName.destruct();
        }

        if(_lockIcon != null)
        {
            _lockIcon.destruct();
        }

        if(_sponsorLogo != null)
        {
            _sponsorLogo.destruct();
        }

        if(_currentCar != null)
        {
            _currentCar.destruct();
        }

        if(_odometerBase != null)
        {
            _odometerBase.destruct();
        }


        _currentCar = createObj<GE_PlayerCar>(inTransform);
        _currentCar.y = -250.0F;


        // Shares the thumbnail's material dictionary, so the fanfare and purchase code can restore
        // the originals on either model.
        _currentCar.carMaterials = thumbRef.carMaterials;

        // An owned car that is not mid-fanfare gets its stored material back on every renderer
        // still using the black material, on both the thumbnail and the large copy; a missing key
        // leaves that renderer black.
        if(thumbRef.fanfareActive == false && thumbRef.isOwned == true)
        {
            MeshRenderer[] tRenderers = thumbRef.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer tRend in tRenderers)
            {
                if(tRend.sharedMaterial == GE_Assets.instance.mat_black)
                {          
                    tRend.sharedMaterial = (thumbRef.carMaterials.ContainsKey(tRend.gameObject.name) ? thumbRef.carMaterials[tRend.gameObject.name] : tRend.sharedMaterial);       
                }
            }
            MeshRenderer[] uRenderers = _currentCar.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer tRend in uRenderers)
            {
                if(tRend.sharedMaterial == GE_Assets.instance.mat_black)
                {          
                    tRend.sharedMaterial = (_currentCar.carMaterials.ContainsKey(tRend.gameObject.name) ? _currentCar.carMaterials[tRend.gameObject.name] : tRend.sharedMaterial);  
                }
            }
        }   

        _currentCar.thumRef = thumbRef;
            
        _currentDisplayedName = _currentCar.carDisplayName;

        _currentCar.basePivot.transform.localRotation = Quaternion.identity;
        _currentCar.x = _carCam.x;
        _currentCar.s = 240.0F;

        // Owned cars start off-screen, moved far along the UI camera's axes. After a move to a
        // later car (positive carChangeAmount) they go to the left with yaw -240 and the wheels
        // turned -35; otherwise they go to the right with yaw -120 and the wheels turned +35. Both
        // get a random upward offset from 0 to 1999.
        if(_currentCar.isOwned == true)
        {
             if(carChangeAmount>0)
             {
                _currentCar.basePivot.transform.Translate(_uiCamera.transform.right * -15100.0F + _uiCamera.transform.forward * 11200.0F + _uiCamera.transform.up * UnityEngine.Random.Range(0,2000));                
                _currentCar.basePivot.transform.localRotation = Quaternion.Euler(new Vector3(0.0F,-240.0F,0.0F));
                if(_currentCar.w_model_fr)
                    _currentCar.w_model_fr.transform.Rotate(0, -35.0F * _currentCar.frontWheelTurnMultiplier, 0);
                if(_currentCar.w_model_fl)
                    _currentCar.w_model_fl.transform.Rotate(0, -35.0F * _currentCar.frontWheelTurnMultiplier, 0);
             }
             else
             {
                _currentCar.basePivot.transform.Translate(_uiCamera.transform.right * 15100.0F + _uiCamera.transform.forward * 11200.0F + _uiCamera.transform.up * UnityEngine.Random.Range(0,2000));                
       	        _currentCar.basePivot.transform.localRotation = Quaternion.Euler(new Vector3(0.0F,-120.0F,0.0F));
                if(_currentCar.w_model_fr)
                    _currentCar.w_model_fr.transform.Rotate(0, 35.0F * _currentCar.frontWheelTurnMultiplier, 0);
                if(_currentCar.w_model_fl)
                    _currentCar.w_model_fl.transform.Rotate(0, 35.0F * _currentCar.frontWheelTurnMultiplier, 0);
             }
             

        }
        else
        {
            _currentCar.basePivot.transform.localRotation = Quaternion.Euler(0.0F,-120.0F,0.0F);

        }

        // Picks a drift-in speed between 5 and 8 for this build.
        _driftInSpeed = UnityEngine.Random.Range(_driftInSpeed_Min,_driftInSpeed_Max);

        _currentDisplayedName = _currentCar.carDisplayName;
        string tNameToDisplay = _currentCar.carDisplayName;

        float tVerticalAdjust = 0.0F;
        
        // Unowned IAP cars show the purchase text as their name. Other unowned cars show no name
        // and a lock icon, or a question mark raised by 30 if they have a special unlock ID,
        // unless the fanfare is running. Unowned cars get no odometer.
        if(_currentCar.isOwned == false)
        {
            if(_currentCar.unlockedViaIAP == true)
            {
                tNameToDisplay = GE_CopyDeck.Purchase;
            }
            else
            {             
                tNameToDisplay = string.Empty;
                if(thumbRef.fanfareActive == false)
                {
                    if(_currentCar.specialUnlockID == string.Empty)      
                    {
                        _lockIcon = createSprite("gLockIconLarge");
                    }
                    else
                    {
                        _lockIcon = createSprite("gQuestionMark");
                        tVerticalAdjust = 30.0F;
                    }
                }
            }
        
            if(_odometerBase != null)
            {
                _odometerBase.destruct();
            }
        }
        else if(isFirstUnlockTutorialMode == false)
        {
            _odometerBase = createText(string.Empty,Color.white);
            _odometerBase.y += bottomBorder / 3.35F;
            
            _milesInCar = createText("0",MGTextField.hAlign.left,MGTextField.vAlign.center,Color.white,GE_Assets.instance.englishFont,42);
            _milesInCar.y += _odometerBase.y - _odometerBase.h2 - 50.0F;
            _milesInCar.alignment = MGTextField.hAlign.right;
            _milesInCar.alignment = MGTextField.hAlign.left;
            _milesInCar.uText.alignment = TextAnchor.MiddleLeft;
            _milesInCar.transform.SetParent(_odometerBase.transform);

            _distIcon = createSprite("gIconOdometer");
            _distIcon.s *= 0.3F;
            _distIcon.transform.position = _milesInCar.transform.position;
            _distIcon.transform.position += MGUIScreenBase.slantForward * -(_distIcon.w2 + 21.0F);
            _distIcon.y -= 2.0F;
            _distIcon.transform.parent = _odometerBase.transform;
        }

        if(_lockIcon != null)
        {
            _lockIcon.y = 90.0F + tVerticalAdjust;
            _lockIcon.x = 0.0F;
            _lockIcon.s = 0.5F;
            _lockIcon.z = _uiCamera.transform.position.z + 50.0F;
            _lockIcon.gameObject.layer = LayerMask.NameToLayer("carUI");
            prepAnim(false);
        }

        // While a fanfare is running, Update builds the name later, when the blast fires.
        if(thumbRef.fanfareActive == false)
        {
            buildCarName(tNameToDisplay,_currentCar);
        }

        // An existing purchase button is hidden while a deferred purchase is waiting for approval.
        if(_purchaseBtn != null)
        {
            if(_waitingForPurchaseApproval == true)
            {
                _purchaseBtn.gameObject.SetActive(false);
            }
            else
            {
                _purchaseBtn.gameObject.SetActive(true);
            }
        }
        if(_currentCar != null)
        {
            // Unowned IAP cars get a purchase button under the name, with the local price text on
            // it. Tapping it passes the car's purchaseID to handlePurchase.
            if(_largeCarName != null && _currentCar.unlockedViaIAP == true && _currentCar.isOwned == false)
            {
                _purchaseBtn = createSprite("gPurchaseBtn");
                _purchaseBtn.transform.SetParent(_largeCarName.transform);
                _purchaseBtn.s = 0.8F;
                _purchaseBtn.LPZ();
                _purchaseBtn.z += 150.0F;
                _purchaseBtn.y -= 75.0F;
                setObjectInteraction(_purchaseBtn,handlePurchase,MGUIInteraction.interactionPhase.up,1.5F,_currentCar.purchaseID);

                MGTextField tPrice = createText(MGIAP.getLocalPrice("piggybank"),MGTextField.hAlign.center,MGTextField.vAlign.center,Color.black,GE_Assets.instance.englishFont,36);
                tPrice.transform.SetParent(_purchaseBtn.transform);
                tPrice.LPZ();
                tPrice.y += 3.0F;
                tPrice.z -= 100.0F;
	       	}

            // Lowers the camera and aims it 175 above the large car, moves the car to the carUI
            // layer and starts the short drift delay.
            _carCam.y = 350.0F;
            _carCam.transform.LookAt(_currentCar.transform.position + new Vector3(0.0F,175.0F,0.0F));
            MGTools.recursiveLayerChange(_currentCar.transform,"carUI");
            _timeToStartDrifting = _timeWaitUntilDrift;
        }
    }

    /// <summary>
    /// Creates the large upper-case name at y 490, shrunk to fit 1.5 × rightBorder: with
    /// rightBorder 400, a 900-wide name gets a scale of 600/900 ≈ 0.67. When a car is given, it
    /// also adds the sponsor logo if the car is owned (tappable when it has a URL), adds the IAP
    /// bonus line, and fills in or removes the odometer.
    /// </summary>
    void buildCarName(string inName,GE_PlayerCar car = null)
    {
        string tNameX = inName.ToUpper();
        _largeCarName = createText(tNameX.ToUpper(),MGTextField.hAlign.center,MGTextField.vAlign.center,Color.white,GE_Assets.instance.englishFont,96);
        _largeCarName.x = 0.0F;
        _largeCarName.y = 490.0F;
        prepAnim(false);

        if(_largeCarName.w > rightBorder * 1.5F)
        {
            _largeCarName.s = (rightBorder * 1.5F)/_largeCarName.w;
        }

        if(car != null)
        {	
	       	if(car.sponsorLogo != string.Empty && car.isOwned == true)
	       	{
		       _sponsorLogo = createSprite(car.sponsorLogo);
                _sponsorLogo.y = _largeCarName.y - _largeCarName.h2 - _sponsorLogo.h2 - 45.0F;
                _sponsorLogo.x = 0.0F;
                _sponsorLogo.z = _uiCamera.transform.position.z + 50.0F;	

		       if(car.sponsorURL != string.Empty)
	       		{
			       setObjectInteraction(_sponsorLogo,handleSponsorLinkout,MGUIInteraction.interactionPhase.up,1.25F,car.sponsorURL);
	    	    }
	       	}	

            if(car.unlockedViaIAP == true)
            {
                MGTextField tBonusText = null;
                switch(car.getProductID())
                {
                    case "piggybank":
                        tBonusText = createText(GE_CopyDeck.CarEarn2X,MGTextField.hAlign.center,MGTextField.vAlign.center,GE_Assets.instance.color_UI_gold,null,42);
                        ScaleTextFitObject(tBonusText,rightBorder * 2.05F, tBonusText.h * 3.0F);
                        break;
                }

                if(tBonusText != null)
                {
                    tBonusText.transform.SetParent(_largeCarName.transform);
                    tBonusText.LPZ();
                    tBonusText.y -= 150.0F;
                }
            }

            if(_odometerBase != null)
            {
                if(car.isOwned == true)
                {
                    _odometerBase.gameObject.SetActive(true);
                    // Shows the car's all-time distance divided by 10, formatted with group
                    // separators and no decimals.
                    _milesInCar.uText.text = (GE_GameSettings.getDistanceAllTime(_currentCar.carDataID) / 10).ToString("n0");
                }
                else
                {
                    _odometerBase.destruct();
                }
            }
        }
    }
    
    /// <summary>
    /// Per-frame driver. It updates the unlock button and the free-car countdown, finds the centred
    /// thumbnail, rebuilds or animates the large car and runs the fanfare. It then moves the strip
    /// using drag, momentum, snapping and clamping.
    /// </summary>
    public override void Update()
    {        
        if((GE_GameSettings.numCoins < GE_GameSettings.carCost) && _btnBuyRandomThing != null)
        {
            _btnBuyRandomThing.setCurrentFrame(2);
        }

        // The free-car texts are shown only while the timer is OK, locked cars remain and the
        // screen is not in tutorial mode.
        if(GE_Timer.instance.statusOk() == false || _lockedCars.Count == 0 || isFirstUnlockTutorialMode == true)
        {
            if(_freeCarTextTitle != null)
            {
                _freeCarTextTitle.gameObject.SetActive(false);
            }
            
            if(_freeCarTextTime != null)
            {
                _freeCarTextTime.gameObject.SetActive(false);
            }
        }
        else
        {
            if(_freeCarTextTitle != null && _freeCarTextTitle.gameObject.activeSelf == false)
            {
                _freeCarTextTitle.gameObject.SetActive(true);
            }
            
            if(_freeCarTextTime != null && _freeCarTextTime.gameObject.activeSelf == false)
            {
                _freeCarTextTime.gameObject.SetActive(true);
            }
        }

        float mnDst = float.MaxValue;
        GE_PlayerCar tClosestCar = null;
                      
        TimeSpan tTimeTilFreebie = GE_GameSettings.timeTilFreebie;

        bool tFreeAvail = false;

        if(_freeCarTextTime != null)
        {
            // Formats the remaining time as HH:MM:SS with zero padding; for example, 1 h 5 min 9 s
            // shows as 01:05:09. TimeSpan.Hours leaves out whole days.
            if(tTimeTilFreebie.TotalSeconds > 0)
            {
                string tHou = tTimeTilFreebie.Hours.ToString();
                if(tHou.Length < 2)
                    tHou = "0" + tHou;

                string tMin = tTimeTilFreebie.Minutes.ToString();
                if(tMin.Length < 2)
                    tMin = "0" + tMin;

                string tSec = tTimeTilFreebie.Seconds.ToString();
                if(tSec.Length < 2)
                    tSec = "0" + tSec;
                        
                _freeCarTextTime.setString(tHou + ":" + tMin + ":" + tSec);
            }
            else
            {
                tFreeAvail = true;
                _freeCarTextTime.setString(GE_CopyDeck.Available);
            }
        }

        // Creates the button's coin icon once, as a hidden child; later code shows it whenever a
        // price is displayed.
        if(_btnBuyRandomThingCoinIcon == null && _btnBuyRandomThing != null)
        {                   
            animatedUIEnabledOnNewObjects = false;
            _btnBuyRandomThingCoinIcon = createSprite("gCoinIcon");
            _btnBuyRandomThingCoinIcon.transform.parent = _btnBuyRandomThing.transform;
            _btnBuyRandomThingCoinIcon.LPZ();
            _btnBuyRandomThingCoinIcon.z = _btnBuyRandomThing.z - 50.0F;
            _btnBuyRandomThingCoinIcon.s = 0.45F;
            _btnBuyRandomThingCoinIcon.visible = false;
            animatedUIEnabledOnNewObjects = true;
        }

        // After the first unlock, the button shows one of two things. When a freebie is ready, it
        // shows the free-car text with the coin icon hidden and the random-car icon removed.
        // Otherwise it shows the price with a coin icon and a random-car icon, in full white when
        // affordable and at half alpha with red text when not.
        if(MGLocalStorage.getInt("didUnlockFirstCar",0) == 1)
        {
            if((tTimeTilFreebie.TotalSeconds <= 0 && GE_Timer.instance.statusOk() == true) && _btnBuyRandomThing != null)
            {
                _btnBuyRandomThingCoinIcon.visible = false;
                MGMeshUtil.setMeshColor(_btnBuyRandomThing,Color.white,false,false);
                
                _btnBuyRandomThing.label.setString(GE_CopyDeck.FreeCarExclamation);
                _btnBuyRandomThing.label.setColor(Color.black);
                _btnBuyRandomThing.label.transform.localPosition = Vector3.zero;
                _btnBuyRandomThing.label.z = _btnBuyRandomThing.z - 50.0F;
                _btnBuyRandomThing.label.y += 4.0F;

                if(_btnBuyRandomRandomCarLabel != null)
                {
                    _btnBuyRandomRandomCarLabel.destruct();
                }
            }
            else if(_btnBuyRandomThing != null)
            {
                _btnBuyRandomThing.label.setString(GE_GameSettings.carCost.ToString());    
	           
                if(GE_GameSettings.numCoins >= GE_GameSettings.carCost || tFreeAvail == true)
                {
                    MGMeshUtil.setMeshColor(_btnBuyRandomThing,Color.white,false,false);
                    _btnBuyRandomThing.label.setColor(Color.black);
	            }
                else
                {
                    MGMeshUtil.setMeshColor(_btnBuyRandomThing,new Color(1.0F,1.0F,1.0F,0.5F),false,false);
	            
	                _btnBuyRandomThing.label.setColor(Color.red);
	            }
        
                _btnBuyRandomThingCoinIcon.visible = true;//not really needed
                // Lays out the coin icon and then the label along the slant from the button
                // centre. The icon's centre sits half its width plus 30 out, and the label a
                // further half of each width plus 10 beyond it.
                _btnBuyRandomThingCoinIcon.transform.position = _btnBuyRandomThing.transform.position + slantForward * (_btnBuyRandomThingCoinIcon.w2 + 30.0F);
                _btnBuyRandomThingCoinIcon.z = _btnBuyRandomThing.z - 50.0F;
                _btnBuyRandomThing.label.transform.position = _btnBuyRandomThingCoinIcon.transform.position + slantForward * (_btnBuyRandomThingCoinIcon.w2 + (_btnBuyRandomThing.label.w2 + 10.0F));

                _btnBuyRandomThing.label.z = _btnBuyRandomThing.z - 50.0F;

	            if(_btnBuyRandomRandomCarLabel == null)
	            {
                   animatedUIEnabledOnNewObjects = false;
	               _btnBuyRandomRandomCarLabel = createSprite("gRandomCarIcon");
                   animatedUIEnabledOnNewObjects = true;
		           _btnBuyRandomRandomCarLabel.transform.parent = _btnBuyRandomThing.transform;
		           _btnBuyRandomRandomCarLabel.s = 0.9F;
	        
	               // The random-car icon is scaled to be no wider than half the button and placed
	               // at the button's other end, 30 units in from the edge.
	               if(_btnBuyRandomRandomCarLabel.w > _btnBuyRandomThing.w2)
	               {
		               _btnBuyRandomRandomCarLabel.s = (_btnBuyRandomThing.w2)/_btnBuyRandomRandomCarLabel.w;
	                   if(_btnBuyRandomRandomCarLabel.s > 1.0F)
	                   {
		        	       _btnBuyRandomRandomCarLabel.s = 1.0F;
		               }
		           }
        
		           _btnBuyRandomRandomCarLabel.transform.position = _btnBuyRandomThing.transform.position - slantForward * (_btnBuyRandomThing.w2 - _btnBuyRandomRandomCarLabel.w2 - 30.0F);
		           _btnBuyRandomRandomCarLabel.z = _btnBuyRandomThing.z - 50.0F;
                   prepAnim(false);
	            }
            }

            if(_btnBuyRandomThing != null)
            {
	            // Fits the label again every frame to 75% of the button width, using the text's
	            // preferred width and capping the scale at 1.
	            float tRat = (_btnBuyRandomThing.w/_btnBuyRandomThing.label.uText.preferredWidth) * 0.75F;
	        
	            if(tRat > 1.0F)
                {
                    tRat = 1.0F;
                }

                _btnBuyRandomThing.label.s = tRat;
	        }
        }
        
        prepAnim(false);
        
        // Finds the thumbnail whose x is nearest zero, the centre of the strip. When it differs
        // from last frame's car, the signed index step is stored in carChangeAmount and the
        // large-car widgets are torn down so they rebuild for the new car.
        int savedIndex = lastCarIndex;
        for(int i = 0; i < _cars.Count; i++)
        {
            if(Mathf.Abs(_cars[i].x) < mnDst)
            {
                mnDst = Mathf.Abs(_cars[i].x);
                tClosestCar = _cars[i];
                savedIndex = i;
            }
        }
        
        
        
        if(savedIndex != lastCarIndex)
        {
            carChangeAmount = savedIndex-lastCarIndex;
            lastCarIndex = savedIndex;

            _largeformCarTimer = 0.0F;

            if(_largeCarName != null)
            {
                _largeCarName.destruct();
            }

            if(_lockIcon != null)
            {
                _lockIcon.destruct();
            }
            
            if(_sponsorLogo != null)
            {
                _sponsorLogo.destruct();
            }

            if(_odometerBase != null)
            {
                _odometerBase.destruct();
            }
        }
        
        
        
        // Chooses the yaw the large car turns to while drifting in: the other one of -120 and -240
        // from the start yaw that buildLargeFormCar picked.
        if(carChangeAmount>0){
            rotationPoint = -120.0F;
        }else{
            rotationPoint = -240.0F;
        }

        // The flare shrinks by 10% per frame and is destroyed below 0.05; from its start scale of
        // 100 that takes about 73 frames.
        if(_fanfareFlare != null)
        {
            _fanfareFlare.s *= 0.9F;
            if(_fanfareFlare.s < 0.05F)
            {
                _fanfareFlare.destruct();
            }
        }

        // Fanfare. Once started, the timer keeps running. Past 1.25 s the blast fires once: it
        // builds the name, swaps the sound and spawns the flare. From then on, every frame both
        // models get their stored materials with the fanfare shader. Example at 2.0 s: glow = 1 -
        // 0.75/0.6 clamped = 0, and sheen = (2.0 - 1.25 - 0.48) / 1.33 ≈ 0.20, so _SheenZ ≈ 1746
        // and _Sheenwhite ≈ 0.26.
        if(_currentCar != null)
        {
            if(_currentCar.fanfareActive == true || _currentCar.fanfareTimer > 0)
            {
                _currentCar.fanfareTimer += MGTime.deltaTime;

                if(_currentCar.fanfareTimer > _fanfareThreshold)
                {
                    if(_currentCar.didEmitFanfareBlast == false)
                    {
                        buildCarName(_currentCar.carDisplayName,_currentCar);
                        MGSoundManager.instance.stopSoundByName("carRevealAnticipation");
                        MGSoundManager.instance.playSoundByName("carUnlockFanfare",1.0F,1.0F);
        
                        if(_fanfareFlare != null)
                        {
                            _fanfareFlare.destruct();
                        }
        
                        _fanfareFlare = createObj(GE_Assets.instance.fanfareFlare);                        
                        _fanfareFlare.transform.position = Vector3.zero;
                        _fanfareFlare.z = _bg.z - 5.0F;
                        _fanfareFlare.transform.Rotate(new Vector3(90.0F,0.0F,0.0F)); 
                        _fanfareFlare.s = 100.0F;
                        _fanfareFlare.gameObject.layer = LayerMask.NameToLayer("MGUI");                                               
                        _currentCar.didEmitFanfareBlast = true;
                    }

                    float tGlow = 1.0F - Mathf.Clamp((_currentCar.fanfareTimer - _fanfareThreshold)/_fanfareGlowDuration,0.0F,1.0F);
                    float tSheen = Mathf.Clamp((_currentCar.fanfareTimer - _fanfareThreshold - (_fanfareGlowDuration * 0.8F))/_fanfareSheenDuration,0.0F,1.0F);

                    MeshRenderer[] tRenderers = _currentCar.GetComponentsInChildren<MeshRenderer>();
                    foreach(MeshRenderer tRend in tRenderers)
                    {                             
                        Material tm = (_currentCar.carMaterials != null && _currentCar.carMaterials.ContainsKey(tRend.gameObject.name) ? _currentCar.carMaterials[tRend.gameObject.name] : null);
                        if(tm != null)
                        {
                            tRend.material = tm;
                            tRend.material.shader = GE_Assets.instance.fanfareShader;
                            tRend.material.SetFloat("_Glow",tGlow * 25.0F);
                            tRend.material.SetFloat("_SheenZ",2000.0F - (1250.0F * tSheen));
                            tRend.material.SetFloat("_Sheenwhite",0.33F * (1.0F - tSheen));
                        }
                    }
                    MeshRenderer[] tRenderers2 = _currentCar.thumRef.GetComponentsInChildren<MeshRenderer>();
                    foreach(MeshRenderer tRend in tRenderers2)
                    {                             
                        Material tm = (_currentCar.thumRef.carMaterials != null && _currentCar.thumRef.carMaterials.ContainsKey(tRend.gameObject.name) ? _currentCar.thumRef.carMaterials[tRend.gameObject.name] : null);
                        if(tm != null)
                        {
                            tRend.material = tm;
                            tRend.material.shader = GE_Assets.instance.fanfareShader;
                            tRend.material.SetFloat("_Glow",tGlow * 25.0F);
                            tRend.material.SetFloat("_SheenZ",2000.0F - (1250.0F * tSheen));
                            tRend.material.SetFloat("_Sheenwhite",0.33F * (1.0F - tSheen));
                        }
                    }

                    // The active flags drop after the first pass, but fanfareTimer stays above
                    // zero, so this block keeps updating the shader values every frame.
                    _currentCar.fanfareActive = false;
                    _currentCar.thumRef.fanfareActive = false;
                }
            }
        }        

        if(_currentCar == null)
        {
            _currentDisplayedName = string.Empty;
        }

        float tCarDistToCenter = 0.0F;
        if(tClosestCar != null)
        {

            // An owned or always-unlocked centred car becomes the saved selection during a
            // rightward strip drag, but only when nothing is selected yet.
            if(tClosestCar.isOwned == true || tClosestCar.alwaysUnlocked == true)
            {
                if(_currentDragDiff.x > 0.01f && GE_GameSettings.selectedCar == string.Empty)
                {
                    GE_GameSettings.selectedCar = tClosestCar.carDataID;
                }
            }

            // While the strip is not being dragged, the select target and _selectedCarString
            // follow the centred car. Unowned cars leave the string empty, so handleCarSelect
            // ignores taps on them.
            if(_carDragEngaged == false)
            {
                if(_btnSelectInvis != null)
                {
                    _btnSelectInvis.gameObject.SetActive(tClosestCar.isOwned == true ? true : false);
                }

                _selectedCarString = (tClosestCar.isOwned == true || tClosestCar.alwaysUnlocked == true ? tClosestCar.carDataID : string.Empty);
            }


            // Snapping. After auto-scroll ends, momentum is pushed towards a tenth of the centred
            // car's offset, scaled by _correctionVel. Example with x = 40 and _correctionVel at 1:
            // momentum gains -4, then moves a quarter of the way towards -4.
            if(_carDragEngaged == false && _autoScrollTimer < 0.0F)
            {
                float tDistFromCenter = -tClosestCar.x;
                _falloffDragDiff += new Vector3(tDistFromCenter * 0.1F * _correctionVel,0.0F,0.0F);
                _falloffDragDiff += (new Vector3(tDistFromCenter * 0.1F,0.0F,0.0F) - _falloffDragDiff) * 0.25F * _correctionVel;
            }

            // Turntable speed rises by 0.025 here and is multiplied by 0.9 for every thumbnail
            // later in the frame. It therefore settles near 0.225, and the large car's idle spin
            // runs at about 0.25 degrees per frame.
            tClosestCar.turnTableSpeed += 0.025F;
            if(tClosestCar.turnTableSpeed > 1.0F)
            {
                tClosestCar.turnTableSpeed = 1.0F;
            }

            _largeformCarTimer += MGTime.deltaTime;

            // Rebuilds when the centred car's name differs from the displayed one and the strip
            // delta is below 50, or when a rebuild is forced. The old model is destroyed at once,
            // but the new one waits until 0.5 s have passed since the centred car changed.
            if((tClosestCar.carDisplayName != _currentDisplayedName && _currentDragDiff.x < 50.0F) || _rebuildSelectedCarDisplay == true)
            {
                if(_currentCar != null)
                {
                    _currentCar.destruct();
                }
                
                if(_largeformCarTimer > 0.5F)
                {
                    buildLargeFormCar(tClosestCar.transform,tClosestCar);
                    _rebuildSelectedCarDisplay = false;
                }
            }
            else if(_currentCar != null)
            {   
                // Drift-in. Once the short delay ends, the pivot eases to the origin. While it is
                // between 0.02 and 10 units away, the yaw eases to rotationPoint at 1.65 times the
                // drift speed; outside that band, an owned car spins on its own after 3 s without
                // a touch.
                tCarDistToCenter = Vector3.Distance(_currentCar.basePivot.transform.localPosition,Vector3.zero);
                if(_timeToStartDrifting <= 0.0f)
                {
                    _currentCar.basePivot.transform.localPosition = Vector3.Lerp(_currentCar.basePivot.transform.localPosition,Vector3.zero,_driftInSpeed * MGTime.deltaTime);
         
                    // HERE IS WHERE WE SET TO THE ROTATIONPOINT
                    
                    if(tCarDistToCenter > 0.02f && tCarDistToCenter < 10.0f)
                    {
                        _currentCar.basePivot.transform.localRotation = Quaternion.Lerp(_currentCar.basePivot.transform.localRotation,Quaternion.Euler(0.0F,rotationPoint,0.0F),(_driftInSpeed * 1.65F) * MGTime.deltaTime);   
                    }
                    else if(_timeSinceLastTouch > _timeWaitUntilTurntableStarts && _currentCar.isOwned == true)
                    {
                        _currentCar.basePivot.transform.Rotate(new Vector3(0.0F,tClosestCar.turnTableSpeed,0.0F));
                    }
                }
            	_timeToStartDrifting -= MGTime.deltaTime;
            }
        }

        if(_currentCar != null)
        {            
            // A settled owned car is spun by the upper-area drag: the yaw change is -0.15 times
            // the decaying x delta, clamped to ±20 degrees per frame.
            if(_currentCar.isOwned == true && tCarDistToCenter <= 0.02f)
            {
                _currentCar.basePivot.transform.Rotate(new Vector3(0.0F,Mathf.Clamp(-_currentDragDiff_Car.x * 0.15F,-20.0F,20.0F),0.0F));
            }
        }

        base.Update();
        
        // Every thumbnail eases towards scale 35, pulls its pivot a third of the way back to the
        // origin, decays its turntable speed, and tilts towards a fixed 225-degree pose by a tenth
        // of its angle each frame.
        foreach(GE_PlayerCar tCar in _cars)
        {
            tCar.s += (35.0F - tCar.s) * MGTime.delta25;
            tCar.basePivot.transform.localPosition += (Vector3.zero - tCar.basePivot.transform.localPosition) * 0.33F;
            tCar.turnTableSpeed *= 0.9F;
                              
            Quaternion rq = tCar.basePivot.transform.rotation;
            tCar.basePivot.transform.rotation = Quaternion.RotateTowards(rq, Quaternion.Euler(new Vector3(10.0F,225.0F,10.0F)), Quaternion.Angle(rq,Quaternion.Euler(new Vector3(0.0F,225.0F,0.0F))) * 0.1F);
        }
        
        // Strip motion. While dragging, the position follows the raw delta and snap strength is
        // set to zero; after release, momentum carries the strip and snap strength ramps back up.
        _autoScrollTimer -= MGTime.deltaTime;

        if(_carDragEngaged == true)
        {
            _correctionVel = 0F;
            _carPositionTarget += _currentDragDiff.x;
            _carPositionCurrent += _currentDragDiff.x;
        }
        else
        {
            _correctionVel += 0.02F;
            if(_correctionVel > 1.0F)
            {
                _correctionVel = 1.0F;
            }     

            _carPositionTarget += _falloffDragDiff.x;
            _carPositionCurrent += _falloffDragDiff.x;
        }

        // Both deltas decay, so the large car's spin and the strip drag both ease off.
        _currentDragDiff_Car *= 0.9F;
        
        _currentDragDiff *= 0.95F;
        
        // Clamps the target and the position to [-_carStackMax - 25, 25]; with five cars
        // (_carStackMax 700) that is [-725, 25]. Hitting a limit on the target also halves the
        // strip delta.
        if(_carPositionTarget < -_carStackMax - 25.0F)
        {
            _carPositionTarget = -_carStackMax - 25.0F;
            _currentDragDiff.x *= 0.5F;
        }
        
        if(_carPositionTarget > 25.0F)
        {
            _carPositionTarget = 25.0F;
            _currentDragDiff.x *= 0.5F;
        }
        
        if(_carPositionCurrent < -_carStackMax - 25.0F)
        {
            _carPositionCurrent = -_carStackMax - 25.0F;
        }
        
        if(_carPositionCurrent > 25.0F)
        {
            _carPositionCurrent = 25.0F;
        }     
        
        // The position moves a quarter of the remaining distance to the target each frame, and the
        // scrolling root is then placed there.
        _carPositionCurrent += (_carPositionTarget - _carPositionCurrent) * 0.25F;
                
        _carScrollInner.transform.localPosition = new Vector3(_carPositionCurrent,0.0F,0.0F);
        
        _falloffDragDiff *= 0.98F;
        
        // The unlock button shows only while locked cars remain and no first-car auto exit is
        // pending.
        if(_lockedCars.Count > 0 && _autoExitOnFirstCar == false)
        {
            if(_btnBuyRandomThing != null)
            {
                _btnBuyRandomThing.gameObject.SetActive(true);
            }
        }
        else
        {
            if(_btnBuyRandomThing != null)
            {
                _btnBuyRandomThing.gameObject.SetActive(false);
            }
        }
        
        // Time since the last touch, used for the idle turntable; handleDown resets it.
        _timeSinceLastTouch += MGTime.deltaTime;
    }

    /// <summary>
    /// Sets the free-car or bought-car achievement, then rechecks the owned-count achievements.
    /// </summary>
    void SetAchievementBuyCar(bool freeCar)
    {
        if (freeCar)
        {
            MGGameServices.SetAchievement(Data.achievement.car_free, true);
        }
        else
        {
            MGGameServices.SetAchievement(Data.achievement.car_new, true);
        }

        SetAchievementCarsOwned();
    }

    /// <summary>
    /// Sets the 10-car and 30-car achievements once the owned count reaches those values; it runs
    /// on every unlock and every time the screen opens.
    /// </summary>
    void SetAchievementCarsOwned()
    {
        if (GE_GameSettings.numCarsOwned >= 10)
        {
            MGGameServices.SetAchievement(Data.achievement.car_10, true);
        }
        if (GE_GameSettings.numCarsOwned >= 30)
        {
            MGGameServices.SetAchievement(Data.achievement.car_30, true);
        }
    }

    /// <summary>
    /// Waits 1.75 s after opening before asking the player for a rating.
    /// </summary>
    IEnumerator DisplayRateMeDialog()
    {
        yield return new WaitForSeconds(1.75F);
        MGNotifications.TryRateMe();
        yield return null;
    }

    /// <summary>
    /// True while the coin counter has not been created, which is the case when
    /// createScreenArrangement took the first-unlock early return.
    /// </summary>
    public bool isFirstUnlockTutorialMode
    {
        get
        {
            return(_numCoins == null);
        }
    }
}
