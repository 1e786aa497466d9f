/*
 * Runs one level of the truck game: Start loads the level prefab and the chosen truck from
 * Resources and places the truck at the ManyPos positions. When the level has a
 * LoaderStartPosition child, Start also spawns a loader vehicle and hands control and camera to
 * it. The level then advances through NotificationCenter messages registered in Start under names
 * that match handler methods here, which pass control between truck and loader, complete the
 * mission or fail it. Update runs the timer, and a timeout, a crash or a win each ends in a uiCtrl
 * panel with TimeManager.scale set to 0.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class CarParkGameRule : MonoBehaviour {
	/// <summary>
	/// Static handle set in Awake, holding whichever instance ran Awake last.
	/// </summary>
	public static CarParkGameRule instanse = null;

	public SmoothFollow followCamera;

	/// <summary>
	/// View names that ToggleActionCameraView switches to for the LoadObject and UnloadObject
	/// action flags.
	/// </summary>
	public string loadObjectCameraViewName;

	public string unloadObjectCameraViewName;

    public GameObject player;

    public RCCCarControllerV2 userCar;
	public MiniMapPoint userCarMapPoint;

    public RCCCarControllerV2 userLoader;
	public MiniMapPoint userLoaderMapPoint;
    public VehiclePositionAiControl userLoaderAi;
    public LoaderJointAnimator userJointAnimator;

    /// <summary>
    /// SmoothFollow view names cycled by CameraNextChange; nowCameraIndex indexes this array and
    /// SetCameraView wraps it back to 0 at the end.
    /// </summary>
    public string[] cameraList;
    public CarParkUICtrl uiCtrl;
    public int nowCameraIndex;
    /// <summary>
    /// Seconds on the level timer, overwritten in Start. CarParkUICtrl shows it as mm:ss, and
    /// ShowWinUI compares it with the star thresholds.
    /// </summary>
    public float time = 100;

    public bool loadExcelData;

    /// <summary>
    /// Keeps failure sequences from starting twice; set by the timeout in Update, by OutSide and by
    /// ShowGoodLoseOver.
    /// </summary>
    public bool isFail = false;
    /// <summary>
    /// Starts as the number of MissionPoint-tagged objects; BusPeopleGoInOver counts it down and
    /// shows finalPoint at 0.
    /// </summary>
    public int missionCount;
    public GameObject finalPoint;

    public bool EditorLevel;

    /// <summary>
    /// Last goods total reported by GoodTriger through GoodChange; ShowGoodLoseOver fails the level
    /// when it is 0.
    /// </summary>
    public int nowGoods = 0;
    /// <summary>
    /// Coins paid per delivered unit of goods, read from level data in ShowWinUI.
    /// </summary>
    public int currentLevelGoodsRation;

    public Button unloadBtn;

    /// <summary>
    /// Reads user data on every access, so it always follows the current nowlevel.
    /// </summary>
    public int level
    {
        get
        {
            return Main.Sington().GetUserData().nowlevel;
        }
    }

    public GameObject levelObjectParent;

    public RoadMapCreator roadMapCreator;

    public ManyPos manyPos;

    /// <summary>
    /// Whether StartFinalPointLoad exists decides between the load and unload mission paths in
    /// AdjustUnloadPosition and CheckMissionType.
    /// </summary>
    public GameObject StartFinalPointLoad;
    public GameObject EndFinalPointLoad;
    public GameObject targetLoadPosition;
    public GameObject targetUnLoadPosition;

    public ArrowTriger arrowTrigger;

    public Transform loaderStartPosition;

    public float hp = 3;
    /// <summary>
    /// Hides the unload button until UnloadThings shows it.
    /// </summary>
    void Awake()
    {
        instanse = this;

        if (unloadBtn != null)
        {
            unloadBtn.gameObject.SetActive(false);
        }

    }

    void Start()
    {
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);

        followCamera.ChangeCameraByName(cameraList[nowCameraIndex]);
        // These messages drive the rest of the level; each name matches a handler method of this
        // class.
        NotificationCenter.DefaultCenter.AddObserver(this, "ParkComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "BusPeopleGoInOver");
        NotificationCenter.DefaultCenter.AddObserver(this, "MissionComplete");
        NotificationCenter.DefaultCenter.AddObserver(this, "OutSide");
        NotificationCenter.DefaultCenter.AddObserver(this, "GoodChange");
        NotificationCenter.DefaultCenter.AddObserver(this, "TransmissionMove");
        NotificationCenter.DefaultCenter.AddObserver(this, "UnloadThings");
        NotificationCenter.DefaultCenter.AddObserver(this, "UnloadOres");
        NotificationCenter.DefaultCenter.AddObserver(this, "EndLoaderUnload");
        NotificationCenter.DefaultCenter.AddObserver(this, "EndLoaderLoad");
        NotificationCenter.DefaultCenter.AddObserver(this, "HideArrow");
        // The InGame playlist starts a tenth of a second after Start.
        Invoke("PlayMusic", 0.1f);

        // Normal levels take their timer from level data. Editor levels start at 1 and Update
        // counts upward, so the timeout never fires there.
        if (!EditorLevel)
        {
            // Both branches load the same prefab path, since level also reads nowlevel; for
            // example, level 3 loads "Level/Level3".
            levelObjectParent = Instantiate(Resources.Load("Level/Level" + Main.Sington().GetUserData().nowlevel)) as GameObject;
            time = Main.Sington().GetNowLevelData(level).Time;
        }
        else
        {
            levelObjectParent = Instantiate(Resources.Load("Level/Level" + level)) as GameObject;
            time = 1;
        }

        // RoadMapCreator and ManyPos must sit on the level prefab root, or the calls below throw.
        roadMapCreator = levelObjectParent.GetComponent<RoadMapCreator>();
        roadMapCreator.CreatLevel();
        manyPos = levelObjectParent.GetComponent<ManyPos>();

        // Load must run before carPos and carRotation are read just below.
        manyPos.Load();

        // Find gives null when the level lacks these objects. A null StartFinalPointLoad selects
        // the unload mission, and a null EndFinalPointLoad makes EndLoaderUnload finish the level
        // at once.
        StartFinalPointLoad = GameObject.Find("StartFinalPointLoad");
        EndFinalPointLoad = GameObject.Find("EndFinalPointLoad");

        // The truck prefab is chosen by the user's nowcar under Resources/Bus.
        GameObject truckObject = Instantiate(Resources.Load("Bus/" + Main.Sington().GetUserData().nowcar)) as GameObject;
        userCar = truckObject.GetComponent<RCCCarControllerV2>();
        userCarMapPoint = truckObject.GetComponent<MiniMapPoint>();
        // Null when the level has no LoaderStartPosition child, which selects the truck-only path
        // below.
        loaderStartPosition = levelObjectParent.transform.FindChild("LoaderStartPosition");

        userCar.gameObject.transform.position = manyPos.carPos;
        userCar.gameObject.transform.eulerAngles = manyPos.carRotation;
        arrowTrigger = GameObject.Find("ArrowCube").GetComponent<ArrowTriger>();

        if (loaderStartPosition != null)
        {
            // The marker's position is replaced before the loader is spawned on it, and the marker
            // is then hidden.
            loaderStartPosition.position = ManyPos.GetTargetPosition(loaderStartPosition.position, 1f, 2f, 5);
            loaderStartPosition.gameObject.SetActive(false);
            userLoader = (Instantiate(Resources.Load("Bus/Loader")) as GameObject).GetComponent<RCCCarControllerV2>();
            // The loader starts locked; EndLoaderLoad later hands it to the player.
            userLoader.canControl = false;
            userJointAnimator = userLoader.gameObject.GetComponentInChildren<LoaderJointAnimator>();
            userJointAnimator.lockPositionFlag = true;
            userLoaderAi = userJointAnimator.aiControl;
            userLoader.transform.position = loaderStartPosition.position;
            userLoader.transform.rotation = loaderStartPosition.rotation;
            userJointAnimator.arrowTrigger = arrowTrigger;
            NotificationCenter.DefaultCenter.PostNotification(this, "CheckLoadPosition");
            userLoaderMapPoint = userLoader.gameObject.GetComponent<MiniMapPoint>();
            // Needs userLoaderAi, userJointAnimator and the loader's placement from the lines
            // above.
            AdjustUnloadPosition();

            // The truck is locked while the camera and minimap marker move to the loader.
            userCar.canControl = false;
            SetCameraTarget(userLoader);
            Debug.Log("Show Ores " + Time.time);
            // CheckMissionType waits another 0.5 s before posting, so the first load or unload
            // message arrives about 0.6 s after Start.
            Invoke("CheckMissionType", 0.1f);
        }
        else
        {
            SetCameraTarget(userCar);
        }

        // Counted after the level prefab is instantiated, so its MissionPoints are included.
        missionCount = GameObject.FindGameObjectsWithTag("MissionPoint").Length;

    }

    /// <summary>
    /// Gives the loader's joint animator whichever of the truck's UnloadPosition1 and
    /// UnloadPosition2 is nearer a reference point. Without StartFinalPointLoad, the reference is
    /// the loader AI's anchor and the loader is moved. Otherwise the reference is
    /// StartFinalPointLoad, and that object is moved instead.
    /// </summary>
    public void AdjustUnloadPosition()
    {
        Transform OriginUP1 = userCar.transform.FindChild("UnloadPosition1");
        Transform OriginUP2 = userCar.transform.FindChild("UnloadPosition2");
        targetLoadPosition = GameObject.Find("LoadPosition");

        if (StartFinalPointLoad == null)
        {
            // The comparison is strict, so a tie picks UnloadPosition2.
            if (Vector3.Distance(OriginUP1.position, userLoaderAi.anchorPosition.position) < Vector3.Distance(OriginUP2.position, userLoaderAi.anchorPosition.position))
            {
                targetUnLoadPosition = OriginUP1.gameObject;
            }
            else
            {
                targetUnLoadPosition = OriginUP2.gameObject;
            }

            userJointAnimator.targetUnloadPosition = targetUnLoadPosition.transform;

            // Zeroing local x puts the start point in line with the unload point. For example,
            // local (2.5, 0, -6) becomes (0, 0, -6), which is 6 local units back along the unload
            // point's forward axis.
            Vector3 originLocalLoaderTF = targetUnLoadPosition.transform.InverseTransformPoint(loaderStartPosition.position);
            originLocalLoaderTF.x = 0;
            loaderStartPosition.position = targetUnLoadPosition.transform.TransformPoint(originLocalLoaderTF);

            userLoader.transform.position = loaderStartPosition.position;
        }
        else
        {
            if (Vector3.Distance(OriginUP1.position, StartFinalPointLoad.transform.position) < Vector3.Distance(OriginUP2.position, StartFinalPointLoad.transform.position))
            {
                targetUnLoadPosition = OriginUP1.gameObject;


            }
            else
            {
                targetUnLoadPosition = OriginUP2.gameObject;
            }

            userJointAnimator.targetUnloadPosition = targetUnLoadPosition.transform;
            userJointAnimator.targetLoadPosition = targetLoadPosition.transform;

            // Unparenting stops the unload point from following the truck while keeping its
            // current world position.
            targetUnLoadPosition.transform.parent = null;

            // This is the same in-line projection as above, applied to StartFinalPointLoad.
            Vector3 originLocalLoaderTF = targetUnLoadPosition.transform.InverseTransformPoint(StartFinalPointLoad.transform.position);
            originLocalLoaderTF.x = 0;
            StartFinalPointLoad.transform.position = targetUnLoadPosition.transform.TransformPoint(originLocalLoaderTF);
        }
    }

    /// <summary>
    /// After 0.5 s, posts UnloadObject when there is no StartFinalPointLoad and LoadObject
    /// otherwise.
    /// </summary>
    public void CheckMissionType()
    {
        targetLoadPosition = GameObject.Find("LoadPosition");

        if (StartFinalPointLoad == null)
        {
            DOVirtual.DelayedCall(0.5f, () =>
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "UnloadObject");
            });
        }
        else
        {
            DOVirtual.DelayedCall(0.5f, () =>
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "LoadObject");
            });
        }
    }

    /// <summary>
    /// Points the follow camera at the vehicle's CameraTarget child and enables the minimap marker
    /// only on the vehicle being followed.
    /// </summary>
    private void SetCameraTarget(RCCCarControllerV2 carController)
    {
        followCamera.target = carController.transform.FindChild("CameraTarget");

        if (carController == userCar)
        {
            userCarMapPoint.enabled = true;
        }
        else
        {
            userCarMapPoint.enabled = false;
        }

        if (carController == userLoader)
        {
            userLoaderMapPoint.enabled = true;
        }
        else
        {
            userLoaderMapPoint.enabled = false;
        }
    }

    private void ShowTip1()
    {
    }

    private void ShowTip2()
    {
    }
    
    public void ShowLevelTip1()
    {
        if (Main.Sington().GetUserData().nowlevel == 1)
        {
            Instantiate(Resources.Load("LevelTip1"));
        }
    }

    public void ShowLevelTip2()
    {
        if (Main.Sington().GetUserData().nowlevel == 2)
        {
            Instantiate(Resources.Load("LevelTip2"));
        }
    }

    public void ShowLevelTip2_2()
    {
        if (Main.Sington().GetUserData().nowlevel == 2)
        {
            Instantiate(Resources.Load("LevelTip2"));
        }
    }

    private void PlayMusic()
    {
        MasterAudio.StartPlaylist("InGame");
    }

    /// <summary>
    /// Outside editor levels, time runs only while the truck or loader can be driven, so phases
    /// with both locked don't use it up.
    /// </summary>
    void Update()
    {
        if (!EditorLevel)
        {
            if (time > 0)
            {
                if (userCar.canControl || userLoader.canControl)
                {
                    time -= Time.deltaTime;
                }

            }
        }
        else
        {
            time += Time.deltaTime;
        }

        // isFail lets the timeout fire once; the fail panel follows 1 s later through ShowFail.
        if (time <= 0 && !isFail)
        {
            isFail = true;
            uiCtrl.ShowInfo("Time Out!");
            DOVirtual.DelayedCall(1, ShowFail);
            MasterAudio.PlaySound("TimeOut");
        }

    }

    /// <summary>
    /// The freeze through TimeManager.scale and the panel come after the interstitial ad request.
    /// </summary>
    private void ShowFail()
    {
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        TimeManager.scale = 0;
        uiCtrl.OpenFail();
    }

    private void ParkComplete(NotificationCenter.Notification note)
    {
        followCamera.ChangeCameraByName("Camera2");
        userCar.canControl = false;
    }

    /// <summary>
    /// Switches to the Dead view and half speed. The crash message is scheduled only when no
    /// failure came first, and isFail is set afterwards so the timeout can't fire later.
    /// </summary>
    private void OutSide(NotificationCenter.Notification note)
    {
        followCamera.ChangeCameraByName("Dead");
        userCar.canControl = false;

        if (!isFail)
        {
            Invoke("ShowOutSideOver", 1.5f);
        }
        TimeManager.scale = 0.5f;


        // A center of mass 5 units up makes the truck top-heavy, so it tips over.
        userCar.GetComponent<Rigidbody>().centerOfMass = new Vector3(0, 5, 0);
        isFail = true;
    }

    private void GoodChange(NotificationCenter.Notification note)
    {
        // The sender must be the GoodTriger; for example, a total of 12 shows " 12 t".
        nowGoods = ((GoodTriger)note.sender).totleGoods;
        uiCtrl.FreashGoodData(" " + nowGoods + " t");
    }

    private void ShowGoodLoseOver()
    {
        if (nowGoods == 0)
        {
            isFail = true;
            uiCtrl.ShowInfo("All the goods lost!");
            DOVirtual.DelayedCall(2, ShowFail);
            MasterAudio.PlaySound("TimeOut");
        }
    }

    private void ShowOutSideOver()
    {
        TimeManager.scale = 0.5f;
        uiCtrl.ShowInfo("Your truck crashed!");
        DOVirtual.DelayedCall(2, ShowFail);
        MasterAudio.PlaySound("TimeOut");
    }

    /// <summary>
    /// Each call returns the truck and player view and counts one mission point done. With three
    /// MissionPoints, only the third call reaches 0 and shows finalPoint.
    /// </summary>
    private void BusPeopleGoInOver(NotificationCenter.Notification note)
    {
        userCar.canControl = true;
        followCamera.ChangeCameraByName(cameraList[nowCameraIndex]);

        missionCount -= 1;
        if (missionCount == 0)
        {
            finalPoint.SetActive(true);
        }
        if (Main.Sington().GetUserData().nowlevel == 1)
        {
            Invoke("ShowTip2", 1);
        }


    }

    /// <summary>
    /// Set by MissionComplete; ShowPause checks it so pausing is refused after a win.
    /// </summary>
    public bool hasWin;
    /// <summary>
    /// Also called directly with a null note from EndLoaderUnload. The win panel opens 2 s later in
    /// half-speed time.
    /// </summary>
    private void MissionComplete(NotificationCenter.Notification note)
    {

        hasWin = true;
        TimeManager.scale = 0.5f;
        MasterAudio.StopAllPlaylists();
        MasterAudio.PlaySound("LevelComplete");
        DOVirtual.DelayedCall(2f, ShowWinUI);
    }

    void TransmissionMove()
    {

        // Marks the transmission as moving, locks the truck and points the arrow at the exit
        // before GoodTriger's FenLi runs.
        TransmissionControl.GetInstance().inMoving = true;
        userCar.canControl = false;
        GameObject.Find("ArrowCube").GetComponent<ArrowTriger>().ChangeTargetToExit();
        GameObject.Find("GoodTriger").GetComponent<GoodTriger>().FenLi();
    }

    /// <summary>
    /// Takes the goods snapshot first, then either waits for the player's button press or unloads
    /// at once when no button is assigned.
    /// </summary>
    void UnloadThings()
    {
        Debug.Log("UnloadThings");
        CheckGoodsCount();
        Debug.Log("completeGoods----" + completeGoods);

        if (unloadBtn != null)
        {
            unloadBtn.gameObject.SetActive(true);
        }
        else
        {
            PressUnloadBtn();
        }
    }

    /// <summary>
    /// Goods total captured by CheckGoodsCount, which ShowWinUI pays out.
    /// </summary>
    int completeGoods;

    void CheckGoodsCount()
    {
        // The truck is locked in the same step, so the total is taken once driving stops.
        userCar.canControl = false;
        completeGoods = GameObject.Find("GoodTriger").GetComponent<GoodTriger>().totleGoods;
    }


    /// <summary>
    /// Freezes time, opens the win panel with its parts hidden, reveals the stars earned, pays
    /// coins, unlocks the next level and then tweens in the rest.
    /// </summary>
    void ShowWinUI()
    {
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        TimeManager.scale = 0;
        uiCtrl.OpenWin();

        UITween.SetTweenHide("winOver");
        UITween.SetTweenHide("winOverButton");
        UITween.SetTweenHide("Star1");
        UITween.SetTweenHide("Star2");
        UITween.SetTweenHide("Star3");


        int starCount = 0;
        float totleWaitTime = 1;
        // Each threshold is checked separately. With g1st 30, g2st 60, g3st 90 and 70 s left,
        // Star1 and Star2 show, starCount is 2, and totleWaitTime becomes 1.6.
        if (time > Main.Sington().GetNowLevelData(level).g1st)
        {
            totleWaitTime += 0.3f;
            UITween.ShowTween("Star1");
            MasterAudio.PlaySound("level_star1", 1f, 1f, 1f);
            starCount++;
        }


        if (time > Main.Sington().GetNowLevelData(level).g2st)
        {
            UITween.ShowTween("Star2");
            totleWaitTime += 0.3f;
            MasterAudio.PlaySound("level_star2", 1f, 1f, 1.5f);
            starCount++;
        }


        if (time > Main.Sington().GetNowLevelData(level).g3st)
        {
            UITween.ShowTween("Star3");
            totleWaitTime += 0.3f;
            MasterAudio.PlaySound("level_star3", 1f, 1f, 2f);
            starCount++;
        }

        int starBonus = 0;
        int starBonusCount = 0;
        // Only stars beyond the saved best are paid. A best of 1, a new count of 3 and money 50
        // give starBonusCount 2 and starBonus 100, and the saved best becomes 3; an equal or lower
        // count pays nothing.
        if (starCount > Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars)
        {
            starBonusCount = starCount - Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars;
            starBonus = (starCount - Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars) * Main.Sington().GetNowLevelData(level).money;
            Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).nowStars = starCount;
        }

        currentLevelGoodsRation = Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel).itemBounsRatio;
        // The last level has no next level to unlock, as OnNextLevel also checks.
        if (Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1) != null)
        {
            Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1).isunlcok = true;
        }

        // The goods bonus counts the goods delivered at CheckGoodsCount, on screen and in the coins
        // added alike.
        uiCtrl.SetWinInfo(starBonus, completeGoods * currentLevelGoodsRation, "x" + starBonusCount, "x" + completeGoods, "x" + Main.Sington().GetNowLevelData(level).money, "x" + currentLevelGoodsRation);
        Main.Sington().GetUserData().money += starBonus + completeGoods * currentLevelGoodsRation;

        // winOver appears after the stars. The button follows 1 s later, once RatemeLevelHandler's
        // completion callback runs.
        DOVirtual.DelayedCall(totleWaitTime, () =>
        {
            UITween.ShowTween("winOver");
        });

        DOVirtual.DelayedCall(totleWaitTime + 1f, () =>
        {
            RatemeLevelHandler.GetInstance().CompleteLevel(level.ToString(), () =>
            {
                UITween.ShowTween("winOverButton");
            });
        });

    }

    void HitSomeThing(NotificationCenter.Notification note)
    {
    }

    /// <summary>
    /// Ignored while both vehicles are locked.
    /// </summary>
    public void CameraNextChange()
    {
        if (!userCar.canControl && !userLoader.canControl)
        {
            return;
        }

        nowCameraIndex++;

        SetCameraView(nowCameraIndex);
    }

    /// <summary>
    /// Works from nowCameraIndex. It skips views SmoothFollow doesn't return and first-person views
    /// of a vehicle that can't be driven by recursing through CameraNextChange.
    /// </summary>
    private void SetCameraView(int targetViewIndex)
    {
        // The index only ever grows by one, so an equality test is enough; with 4 views, index 4
        // wraps to 0.
        if (nowCameraIndex == cameraList.Length)
        {
            nowCameraIndex = 0;
        }

        SmoothFollowData targetFollowData = followCamera.ReturnCamera(cameraList[nowCameraIndex]);

        if (targetFollowData == null)
        {
            CameraNextChange();
            return;
        }

        if (targetFollowData.isFirstPerson)
        {
            // The nested CameraNextChange has already set a camera, but execution continues and
            // the ChangeCameraByName call below sets the camera again from the index as it is now.
            if (!userCar.canControl && targetFollowData.name.Contains("Truck"))
            {
                CameraNextChange();
            }

            if (!userLoader.canControl && targetFollowData.name.Contains("Loader"))
            {
                CameraNextChange();
            }
        }

        followCamera.ChangeCameraByName(cameraList[nowCameraIndex]);

    }

    /// <summary>
    /// Refused while both vehicles are locked or after a win.
    /// </summary>
    public void ShowPause()
    {
        if ((!userCar.canControl && !userLoader.canControl) || hasWin)
        {
            return;
        }
        SDKManager.Instance().ShowInterstitialAds(SDKManager.InterstitialAdsType.InterstitialHouseAd);
        TimeManager.scale = 0;
        uiCtrl.OpenPause();
    }

    public void HidePause()
    {
        TimeManager.scale = 1;
        uiCtrl.ClosePause();
    }

    /// <summary>
    /// Scale goes back to 1 before leaving, because the pause and end panels set it to 0.
    /// </summary>
    public void OnMenu()
    {
        TimeManager.scale = 1;
        Loading.LoadScene("Cover", "Loading");
    }

    public void OnLevelSelect()
    {
        TimeManager.scale = 1;
        Loading.LoadScene("Garage", "Loading");

    }

    public void OnReset()
    {
        TimeManager.scale = 1;
        Loading.LoadScene(Application.loadedLevelName, "Loading");
    }

    /// <summary>
    /// Goes to Cover after the last level and to SceneSelect when the next level belongs to another
    /// scene. Otherwise it advances nowlevel and opens Garage.
    /// </summary>
    public void OnNextLevel()
    {

        if (Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1) == null)
        {
            Loading.LoadScene("Cover", "Loading");
            return;
        }

        if (Main.Sington().GetNowLevelData(Main.Sington().GetUserData().nowlevel + 1).belongscene != Main.Sington().GetUserData().nowScene)
        {
            Loading.LoadScene("SceneSelect", "Loading");
            return;
        }

        Main.Sington().GetUserData().nowlevel += 1;
        Loading.LoadScene("Garage", "Loading");
    }

    /// <summary>
    /// Opens the truck through TruckAni and switches to Camera5. The button is disabled so it can
    /// be pressed only once.
    /// </summary>
    public void PressUnloadBtn()
    {
        UITween.SetTweenHide("UnLoadff");
        userCar.GetComponent<TruckAni>().Open();
        if (unloadBtn != null)
        {
            unloadBtn.interactable = false;
        }
        followCamera.ChangeCameraByName("Camera5");
    }

    /// <summary>
    /// None returns to the player's chosen view from cameraList.
    /// </summary>
    public void ToggleActionCameraView(ActionFlags actionViewFlag)
    {
        if (actionViewFlag == ActionFlags.None)
        {
            SetCameraView(nowCameraIndex);
        }
        else if (actionViewFlag == ActionFlags.LoadObject)
        {
            followCamera.ChangeCameraByName(loadObjectCameraViewName);
        }
        else if (actionViewFlag == ActionFlags.UnloadObject)
        {
            followCamera.ChangeCameraByName(unloadObjectCameraViewName);
        }

    }

    /// <summary>
    /// With an EndFinalPointLoad, control, camera and arrow pass to the truck so it can drive to
    /// the exit. Without one, the goods are counted and the level is won at once.
    /// </summary>
    public void EndLoaderUnload(NotificationCenter.Notification note)
    {
        userLoader.canControl = false;

        if (EndFinalPointLoad != null)
        {
            userCar.canControl = true;
            arrowTrigger.GetArrowComponent.followtarget = userCar.transform;
            arrowTrigger.GetArrowComponent.isloaderTarget = false;
            arrowTrigger.ChangeTargetToExit();
            SetCameraTarget(userCar);
            NotificationCenter.DefaultCenter.PostNotification(this, "FreshAirCollider");
            Debug.Log("EndLoaderUnload" + arrowTrigger.GetArrowComponent.followtarget.name);

            // Calling the arrow's Update directly applies the new targets in this frame.
            arrowTrigger.GetArrowComponent.Update();

        }
        else
        {
            CheckGoodsCount();
            MissionComplete(null);
        }
    }

    /// <summary>
    /// Hands control and camera to the loader and points the arrow from the loader to the truck.
    /// The level 1 tip follows after 1 s of scaled time.
    /// </summary>
    public void EndLoaderLoad(NotificationCenter.Notification note)
    {
        userLoader.canControl = true;
        userCar.canControl = false;
        SetCameraTarget(userLoader);
        arrowTrigger.GetArrowComponent.followtarget = userLoader.transform;
        arrowTrigger.GetArrowComponent.target = userCar.transform;
        arrowTrigger.GetArrowComponent.isloaderTarget = true;
        Debug.Log("EndLoaderLoad" + arrowTrigger.GetArrowComponent.followtarget.name);

        NotificationCenter.DefaultCenter.PostNotification(this, "FreshAirCollider");

        arrowTrigger.GetArrowComponent.Update();

        DOVirtual.DelayedCall(1f, () => ShowLevelTip1(), false);
    }

    /// <summary>
    /// A 0.5 s fade starts at once; DestroyOreInstances is posted at 0.4 s and Show at 0.5 s.
    /// </summary>
    public void UnloadOres(NotificationCenter.Notification note)
    {
        DOVirtual.DelayedCall(0.4f, () =>
        { NotificationCenter.DefaultCenter.PostNotification(this, "DestroyOreInstances"); });

        DOVirtual.DelayedCall(0.5f, () =>
        { NotificationCenter.DefaultCenter.PostNotification(this, "Show"); });
        FadeEffect.DoFade(0.5f, null, string.Empty, 0.5f);
    }

    /// <summary>
    /// Clears every arrow target and the loader flag.
    /// </summary>
    public void HideArrow(NotificationCenter.Notification note)
    {
        arrowTrigger.GetArrowComponent.followtarget = null;
        arrowTrigger.GetArrowComponent.target = null;
        arrowTrigger.GetArrowComponent.isloaderTarget = false;
        
    }



}
