/*
 * Builds the game's scene, levels, truck and loader in code, registers those builders with Host
 * under the names the game loads, then plays the game from text commands and reports its state.
 * Load has to come first. It clears Host, stores the level in the shared user data, registers the
 * builders, loads the Game scene and instantiates GameScene, runs Host, and only then reads the
 * rule and the coins. Command turns each line into one of these: waiting, posting a notification,
 * pressing a visible button, or adding and removing goods through GoodTriger's trigger handlers.
 * Status gathers the UI texts, panels, camera view, driven vehicles, money and scene into one
 * line.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: builds the game scene as Unity would load it, registers the prefabs that the
/// game loads (levels, truck, loader), runs frames and carries out typed commands in place of the
/// player and of the level's trigger colliders. The example and the tests share it.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Set by Load from CarParkGameRule.instanse; Command posts with it as sender, and Click sends
    /// rule methods to it.
    /// </summary>
    public CarParkGameRule rule;
    public Coins coins;

    public static GameScene Load(int level)
    {
        Host.Clear();
        // The level is stored before the scene loads, so code that reads nowlevel while the game
        // starts sees the requested level.
        Main.Sington().GetUserData().nowlevel = level;
        Host.Register("GameScene", BuildScene);
        Host.Register("Bus/0", BuildTruck);
        Host.Register("Bus/Loader", BuildLoader);
        for (int i = 1; i <= 3; i++)
        {
            // The copy is needed because the for loop's i is one variable shared by all three
            // lambdas, and it is 4 once the loop ends, so without n every builder would call
            // BuildLevel(4).
            int n = i;
            Host.Register("Level/Level" + n, () => BuildLevel(n));
        }
        Application.LoadLevel("Game");
        // The "GameScene" name is the one registered above with BuildScene.
        UnityEngine.Object.Instantiate(Resources.Load("GameScene"));
        Host.Run(Host.Step);
        // Coins is the object BuildScene makes under the canvas; both lookups run only after the
        // Host run.
        return new GameScene { rule = CarParkGameRule.instanse, coins = GameObject.Find("Coins").GetComponent<Coins>() };
    }

    /// <summary>
    /// With no parent the local position and rotation are world ones; only yaw turns the object,
    /// about y, so Make("Exit", level, 0, 0, 60) sits 60 units along the level's z.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, float z = 0, float yaw = 0)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
        {
            gameObject.transform.parent = parent.transform;
        }
        gameObject.transform.localPosition = new Vector3(x, y, z);
        gameObject.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        return gameObject;
    }

    /// <summary>
    /// Returns the same object so it chains, as in Tween(Make(...), name).
    /// </summary>
    static GameObject Tween(GameObject gameObject, string tweenName)
    {
        gameObject.AddComponent<UITween>().tweenName = tweenName;
        return gameObject;
    }

    static Text Label(string name, GameObject parent) => Make(name, parent).AddComponent<Text>();

    // A button is named after the public method of CarParkGameRule or Coins that it calls.
    static Button Buttons(GameObject parent, params string[] methods) => methods.Select(m => Make(m, parent).AddComponent<Button>()).ToArray().Last();

    static SmoothFollowData View(string name, float distance, float height, bool isFirstPerson = false)
    {
        return new SmoothFollowData { name = name, distance = distance, height = height, isFirstPerson = isFirstPerson };
    }

    static GameObject BuildScene()
    {
        GameObject root = Make("Game", null);
        SmoothFollow camera = Make("Main Camera", root).AddComponent<SmoothFollow>();
        // SmoothFollow.ChangeCameraByName keeps the current view when it cannot find a name, so
        // every view the rule switches to, the four in cameraList plus LoadView and UnloadView,
        // has to be listed here.
        camera.cameraDatas.AddRange(new[] { View("Camera1", 8, 4), View("TruckFirst", 0, 2, true), View("LoaderFirst", 0, 2, true), View("Camera2", 10, 8),
            View("Camera5", 12, 6), View("Dead", 15, 10), View("LoadView", 6, 3), View("UnloadView", 6, 5) });

        GameObject canvas = Make("Canvas", root);
        CarParkUICtrl ui = canvas.AddComponent<CarParkUICtrl>();
        ui.gameTimeText = Label("Time", canvas);
        ui.goodText = Label("Goods", canvas);
        ui.infoText = Tween(Make("Info", canvas), "ShowInfo").AddComponent<Text>();
        ui.blackmask = Make("BlackMask", canvas);
        ui.pause = Tween(Make("Pause", canvas), "Pause");
        // Each button is a child named after the method it calls, and Click finds it by that name,
        // so the same name can sit under several panels.
        Buttons(ui.pause, "HidePause", "OnMenu", "OnReset", "OnLevelSelect");
        ui.fail = Tween(Make("Fail", canvas), "Fail");
        Buttons(ui.fail, "OnMenu", "OnReset", "OnLevelSelect");
        ui.win = Tween(Make("Win", canvas), "win");
        for (int i = 1; i <= 3; i++)
        {
            // Status counts stars as the Star objects GameObject.Find still finds, which are only
            // the active ones.
            Tween(Make("Star" + i, ui.win), "Star" + i);
        }
        GameObject winOver = Tween(Make("WinOver", ui.win), "winOver");
        ui.starTotalBonue = Label("StarBonus", winOver);
        ui.timeTotalBonus = Label("GoodsBonus", winOver);
        ui.totalBonus = Label("TotalBonus", winOver);
        ui.starCountInfo = Label("StarCount", winOver);
        ui.starRatioInfo = Label("StarRatio", winOver);
        ui.timeCountInfo = Label("GoodsCount", winOver);
        ui.timeRationInfo = Label("GoodsRatio", winOver);
        Buttons(Tween(Make("WinOverButton", ui.win), "winOverButton"), "OnMenu", "OnReset", "OnNextLevel");
        // The panels start hidden, and GameObject.Find skips inactive objects, so their buttons
        // can't be clicked until the game shows a panel.
        ui.pause.SetActive(false);
        ui.fail.SetActive(false);
        ui.win.SetActive(false);

        Buttons(canvas, "ShowPause", "CameraNextChange");
        // Buttons returns the last button it makes, which with a single name is that button; the
        // rule keeps it as unloadBtn.
        Button unload = Buttons(canvas, "PressUnloadBtn");
        Tween(Make("UnloadHint", unload.gameObject), "UnLoadff");
        GameObject coins = Make("Coins", canvas);
        coins.AddComponent<Coins>().text = coins.AddComponent<Text>();
        // Click sends a name to coins whenever CarParkGameRule has no public method of that name.
        Buttons(coins, "OnShop");

        // Truck-only levels have no loader: the scene holds a placeholder that never drives.
        GameObject noLoader = Make("NoLoader", root);
        RCCCarControllerV2 placeholder = noLoader.AddComponent<RCCCarControllerV2>();
        // Status lists the loader as driven only while canControl is true, so this placeholder
        // never shows there.
        placeholder.canControl = false;
        GameObject finalPoint = Make("FinalPoint", root, 0, 0, 40);
        finalPoint.SetActive(false);

        CarParkGameRule rule = Make("GameRule", root).AddComponent<CarParkGameRule>();
        rule.followCamera = camera;
        rule.cameraList = new[] { "Camera1", "TruckFirst", "LoaderFirst", "Camera2" };
        rule.loadObjectCameraViewName = "LoadView";
        rule.unloadObjectCameraViewName = "UnloadView";
        rule.uiCtrl = ui;
        rule.unloadBtn = unload;
        rule.finalPoint = finalPoint;
        rule.userLoader = placeholder;
        rule.userLoaderMapPoint = noLoader.AddComponent<MiniMapPoint>();
        ui.gameRule = rule;
        return root;
    }

    // Level 1: a truck level with mission points and a conveyor; 2: a loader level that loads, then
    // unloads into the truck, and drives on; 3: a loader level that only unloads.
    static GameObject BuildLevel(int n)
    {
        GameObject level = Make("Level" + n, null);
        // A tile goes at every character but '.', tileSize apart, so this map rings an empty
        // middle with 8 tiles; the '|' at row 1, column 2 lands at local (20, 0, -10).
        level.AddComponent<RoadMapCreator>().roadMap = new[] { "+=+", "|.|", "+=+" };
        // With one start position, ManyPos.Load's Random.Range(0, 1) always picks CarStart.
        level.AddComponent<ManyPos>().positions.Add(Make("CarStart", level));
        ArrowTriger arrowTrigger = Make("ArrowCube", level).AddComponent<ArrowTriger>();
        arrowTrigger.arrow = Make("Arrow", arrowTrigger.gameObject).AddComponent<Arrow>();
        arrowTrigger.exitTarget = Make("Exit", level, 0, 0, 60).transform;
        if (n == 1)
        {
            Make("MissionPoint1", level, 0, 0, 20).tag = "MissionPoint";
            Make("MissionPoint2", level, 20, 0, 20).tag = "MissionPoint";
            TransmissionControl conveyor = Make("Conveyor", level, 10, 0, 30).AddComponent<TransmissionControl>();
            conveyor.endPoint = Make("ConveyorEnd", level, 10, 0, 36).transform;
            Make("ColorDoor", level, 0, 0, 50).AddComponent<Renderer>().gameObject.AddComponent<ColorDoor>();
            return level;
        }
        // Any n other than 1 and 2 gets only a loader start, turned 90 degrees.
        if (n == 2)
        {
            Make("LoaderStartPosition", level, -10, 0.5f, 12);
            Make("LoadPosition", level, -10, 0, 20);
            Make("StartFinalPointLoad", level, -6, 0, 1);
            Make("EndFinalPointLoad", level, 0, 0, 50);
        }
        else
        {
            Make("LoaderStartPosition", level, -10, 0.5f, 1, 90);
        }
        return level;
    }

    static GameObject BuildTruck()
    {
        GameObject truck = Make("Truck", null);
        truck.AddComponent<RCCCarControllerV2>();
        truck.AddComponent<MiniMapPoint>();
        truck.AddComponent<Rigidbody>();
        Make("CameraTarget", truck, 0, 2, 0);
        Make("UnloadPosition1", truck, -3, 0, 0, 90);
        Make("UnloadPosition2", truck, 3, 0, 0, -90);
        GameObject bed = Make("Bed", truck, 0, 1, -1);
        // The goods and drop commands find this trigger by its name.
        Make("GoodTriger", bed).AddComponent<GoodTriger>();
        RotationItem tip = bed.AddComponent<RotationItem>();
        tip.xAxis = true;
        JointItemSequenceAction tipper = truck.AddComponent<JointItemSequenceAction>();
        // One step tips the bed about x toward -45 within -45 to 0 degrees; a 45 degree range over
        // 1.5 s works out to 30 degrees a second.
        tipper.sequenceAction.Add(new JointItemConfigure { item = tip, targetLimit = new Vector2(-45, 0), targetDirection = -1, targetTime = 1.5f });
        truck.AddComponent<TruckAni>().tipper = tipper;
        return truck;
    }

    static GameObject BuildLoader()
    {
        GameObject loader = Make("Loader", null);
        loader.AddComponent<RCCCarControllerV2>();
        loader.AddComponent<MiniMapPoint>();
        loader.AddComponent<Rigidbody>();
        Make("CameraTarget", loader, 0, 3, 0);
        VehiclePositionAiControl ai = loader.AddComponent<VehiclePositionAiControl>();
        ai.anchorPosition = Make("Anchor", loader, 0, 0, 2).transform;
        Make("WheelFront", loader, 0, 0.5f, 1).AddComponent<WheelRotationAdjust>();
        Make("WheelRear", loader, 0, 0.5f, -1).AddComponent<WheelRotationAdjust>();

        GameObject armObject = Make("Arm", loader, 0, 1.5f, 1);
        RotationItem arm = armObject.AddComponent<RotationItem>();
        arm.xAxis = true;
        RotationItem bucket = Make("Bucket", armObject, 0, 0, 3).AddComponent<RotationItem>();
        bucket.xAxis = true;
        // The arm's cylinder keeps its two halves aimed at each other while the arm turns.
        HydraulicItem cylinder = Make("ArmCylinder", loader).AddComponent<HydraulicItem>();
        cylinder.itemSupportRoot = Make("CylinderRoot", loader, 0, 1, 0).transform;
        // The target is a child of the arm, so it moves when the arm turns, while the root stays
        // on the loader body.
        cylinder.itemSupportTarget = Make("CylinderTarget", armObject, 0, -0.5f, 1.5f).transform;
        cylinder.itemSupportRotationTarget = new[] { arm };
        cylinder.itemSupportRotationTargetCurrentValue = new float[1];
        cylinder.zAxis = true;
        cylinder.actionDirection = 1;

        GameObject joints = Make("Joints", loader);
        LoaderAnimator animator = joints.AddComponent<LoaderAnimator>();
        // LoaderJointAnimator.Start calls Init on the animator and on both sequences, so all three
        // are wired here before any Start runs.
        animator.targetAiPosition = Make("AiTarget", loader).transform;
        LoaderJointAnimator jointAnimator = joints.AddComponent<LoaderJointAnimator>();
        jointAnimator.carMoveOffset = 4;
        jointAnimator.aiControl = ai;
        jointAnimator.loaderAnimator = animator;
        animator.loaderJointAnimator = jointAnimator;
        jointAnimator.loadSequence = joints.AddComponent<JointItemSequenceAction>();
        // Load lifts the arm within 0 to 30, turns the bucket down within -60 to 40, then lowers
        // the arm; the arm's 30 degrees over 1 s is 30 a second, and the bucket's 100 over 0.5 s
        // is 200.
        jointAnimator.loadSequence.sequenceAction.AddRange(new[] { Step(arm, 0, 30, 1, 1), Step(bucket, -60, 40, -1, 0.5f), Step(arm, 0, 30, -1, 1) });
        jointAnimator.unloadSequence = joints.AddComponent<JointItemSequenceAction>();
        jointAnimator.unloadSequence.sequenceAction.AddRange(new[] { Step(arm, -20, 0, -1, 1), Step(bucket, -60, 40, 1, 0.5f), Step(arm, -20, 0, 1, 1) });
        return loader;
    }

    static JointItemConfigure Step(JointItem item, float min, float max, int direction, float time)
    {
        return new JointItemConfigure { item = item, targetLimit = new Vector2(min, max), targetDirection = direction, targetTime = time };
    }

    /// <summary>
    /// Looked up on every use; Find returns null when no active object has the name, and
    /// GetComponent then throws.
    /// </summary>
    static GoodTriger Bed => GameObject.Find("GoodTriger").GetComponent<GoodTriger>();

    public void Command(string line)
    {
        // Runs of spaces give no empty words, and a blank line gives none at all, so it ends as an
        // unknown command.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float number = 0;
        // With the invariant culture "1.5" reads the same in every locale; a missing or bad number
        // leaves hasNumber false, so "wait x" is reported as unknown.
        bool hasNumber = words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        string command = words.Length > 0 ? words[0] : "";
        if (command == "wait" && hasNumber)
        {
            Host.Run(number);
        }
        else if (command == "post" && words.Length > 1)
        {
            NotificationCenter.DefaultCenter.PostNotification(rule, words[1]);
        }
        else if (command == "click" && words.Length > 1)
        {
            Click(words[1]);
        }
        else if (command == "goods" && hasNumber)
        {
            GoodTriger goodTriger = Bed;
            // The cast truncates: "goods 2.9" adds 2 goods, and zero or a negative number adds
            // none.
            for (int i = 0; i < (int)number; i++)
            {
                // Each good is a new child of the trigger object, tagged Goods because
                // OnTriggerEnter ignores any other tag.
                Collider good = Make("Good", goodTriger.gameObject).AddComponent<Collider>();
                good.gameObject.tag = "Goods";
                goodTriger.SendMessage("OnTriggerEnter", good);
            }
        }
        else if (command == "drop" && hasNumber)
        {
            GoodTriger goodTriger = Bed;
            // The newest goods go first, at most number of them, so "drop 5" with 3 goods drops
            // all 3; the array is taken before OnTriggerExit removes anything from goods.
            foreach (Collider good in goodTriger.goods.AsEnumerable().Reverse().Take((int)number).ToArray())
            {
                goodTriger.SendMessage("OnTriggerExit", good);
            }
        }
        else
        {
            Console.WriteLine("unknown command: " + line);
        }
    }

    // Only a button that shows and is interactable can be pressed.
    void Click(string method)
    {
        // GameObject.Find sees only active objects, so a hidden panel's button is not found; the
        // name goes by SendMessage to the rule when CarParkGameRule has a public method of that
        // name, and otherwise to coins.
        GameObject button = GameObject.Find(method);
        if (button == null || button.GetComponent<Button>() == null || !button.GetComponent<Button>().interactable)
        {
            Console.WriteLine("no button to press: " + method);
            return;
        }
        (typeof(CarParkGameRule).GetMethod(method) != null ? (Component)rule : coins).SendMessage(method);
    }

    public string Status()
    {
        CarParkUICtrl ui = rule.uiCtrl;
        // Each shown panel adds its name, so win alone reads " win".
        string panels = (ui.pause.activeSelf ? " pause" : "") + (ui.fail.activeSelf ? " fail" : "") + (ui.win.activeSelf ? " win" : "");
        string win = ui.win.activeSelf ? $" | stars {new[] { "Star1", "Star2", "Star3" }.Count(s => GameObject.Find(s) != null)}, star bonus {ui.starCountInfo.text} = {ui.starTotalBonue.text}, goods bonus {ui.timeCountInfo.text} = {ui.timeTotalBonus.text}, total {ui.totalBonus.text}" : "";
        // Lists each vehicle whose canControl is set; with both off, the text is just "drive".
        string drive = (rule.userCar.canControl ? " truck" : "") + (rule.userLoader.canControl ? " loader" : "");
        // The camera part gives the current view's name and the root of the object it follows,
        // such as Truck.
        return $"clock {ui.gameTimeText.text} | goods{ui.goodText.text} | info {ui.infoText.text} | panels{panels}{win} | camera {rule.followCamera.currentData.name} on {rule.followCamera.target.root.name} | drive{drive} | money {Main.Sington().GetUserData().money} | scene {Application.loadedLevelName}";
    }
}
