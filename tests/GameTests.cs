/*
 * Plays whole levels and checks the rule object, camera, UI and saved player data after each
 * scenario. Each test loads a level with GameScene.Load and advances simulated time with Host.Run
 * or RunUntil. Events come in through scene.Command strings: "post X" for notifications, "click X"
 * for buttons, and "goods N" or "drop N" for the truck's load. Output captures console text so
 * tests can look for tagged log lines such as [music], [ad] and [scene]. The tests share static
 * state (Console.Out, Main.Sington, TimeManager.scale, NotificationCenter), so parallel runs are
 * turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Hears notifications that no game class observes (Show after the unload fade).
/// </summary>
public class Heard : MonoBehaviour
{
    /// <summary>
    /// Keeps the notification names in arrival order, so a test can check both which ones arrived
    /// and their sequence.
    /// </summary>
    public List<string> names = new List<string>();

    /// <summary>
    /// Its name matches the notification string passed to AddObserver in the win test, which is how
    /// that test registers it.
    /// </summary>
    void UnloadOres()
    {
        names.Add("UnloadOres");
    }

    void Show()
    {
        names.Add("Show");
    }
}

public class GameTests
{
    /// <summary>
    /// Treats positions within 0.05 units as equal, because moved and lerped objects rarely land
    /// exactly on a target. JointTests uses it as well.
    /// </summary>
    public static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.05f;

    /// <summary>
    /// Runs the action with Console.Out redirected into a buffer and returns everything that was
    /// written.
    /// </summary>
    static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            // This runs in finally so that a throwing action still restores the real console and
            // does not leave later tests writing into a discarded buffer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // Runs frames until done, at most 20 s; the seconds it took.
    public static float RunUntil(Func<bool> done)
    {
        float seconds = 0;
        // The condition is checked before each step, so one that is already true returns 0. The 20
        // s cap stops a test from hanging when the awaited event never happens. The result is a
        // multiple of Host.Step, so if Step were 0.02, a condition that becomes true after 25
        // steps would return 0.5.
        for (; !done() && seconds < 20; seconds += Host.Step)
        {
            Host.Run(Host.Step);
        }
        return seconds;
    }

    [Fact]
    public void TruckLevelStartsFromItsData()
    {
        GameScene scene = null;
        // Loading runs inside Output so the start-of-level music and ad log lines are captured.
        // The 0.2 s of frames lets the clock start counting down.
        string log = Output(() => { scene = GameScene.Load(1); Host.Run(0.2f); });
        CarParkGameRule rule = scene.rule;

        // This implies a 120 s start: 120 - 0.2 = 119.8, with slack for per-step float error.
        Assert.InRange(rule.time, 119.7f, 119.8f);
        Assert.Equal("Level1", rule.levelObjectParent.name);
        // Road tiles are found only by the "Road/" prefix on the names of children under the level
        // parent.
        Transform[] tiles = rule.levelObjectParent.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Road/")).ToArray();
        Assert.Equal(8, tiles.Length);
        Assert.Contains(tiles, t => t.name == "Road/+" && Near(t.localPosition, new Vector3(20, 0, -20)));
        Assert.Equal(rule.manyPos.carPos, rule.userCar.transform.position);
        Assert.Equal("Truck", rule.followCamera.target.root.name);
        Assert.True(rule.userCarMapPoint.enabled);
        Assert.False(rule.userLoaderMapPoint.enabled);
        // Level 1 has two missions, which is why two BusPeopleGoInOver events are needed before
        // the final point lights up.
        Assert.Equal(2, rule.missionCount);
        Assert.Contains("[music] InGame", log);
        Assert.Contains("[ad] InterstitialHouseAd", log);
    }

    [Fact]
    public void LoaderLevelStartsPinnedAtTheNearerUnloadPoint()
    {
        CarParkGameRule rule = GameScene.Load(3).rule;

        // The loader is pinned to the nearer of the level's unload points, which is
        // UnloadPosition1 here.
        Assert.Equal("UnloadPosition1", rule.targetUnLoadPosition.name);
        // On the ground and moved onto the unload point's local z axis.
        Assert.True(Near(new Vector3(-10, 0, 0), rule.userLoader.transform.position));
        Assert.Equal("Loader", rule.followCamera.target.root.name);
        Assert.True(rule.userLoaderMapPoint.enabled);
        Assert.False(rule.userCarMapPoint.enabled);
        // Neither vehicle accepts input while the animator is positioning the loader.
        Assert.False(rule.userCar.canControl || rule.userLoader.canControl);
        Assert.True(rule.userLoader.GetComponentInChildren<LoaderAnimator>().lockIsKinematicFlag);

        // After 0.7 s the joint animator is expected to be in the mode for the level type: level 3
        // unloads and level 2 loads.
        Host.Run(0.7f);
        Assert.False(rule.userJointAnimator.inLoadState);
        Assert.Equal("UnloadView", rule.followCamera.currentData.name);

        rule = GameScene.Load(2).rule;
        Host.Run(0.7f);
        Assert.True(rule.userJointAnimator.inLoadState);
        Assert.Equal("LoadView", rule.followCamera.currentData.name);
        // On the load level the unload target is detached from its parent.
        Assert.Null(rule.targetUnLoadPosition.transform.parent);
    }

    [Fact]
    public void LoaderLoadsThenTheLoaderDrives()
    {
        CarParkGameRule rule = GameScene.Load(2).rule;
        // Seven seconds covers the automatic load before control passes to the loader.
        Host.Run(7);

        Assert.True(rule.userLoader.canControl);
        Assert.False(rule.userCar.canControl);
        Assert.False(rule.userJointAnimator.lockPositionFlag);
        Assert.Equal("Camera1", rule.followCamera.currentData.name);
        Arrow arrow = rule.arrowTrigger.GetArrowComponent;
        Assert.Equal(rule.userLoader.transform, arrow.followtarget);
        Assert.Equal(rule.userCar.transform, arrow.target);
        Assert.True(arrow.isloaderTarget);
        // After loading, the arm is back at 0 and the bucket is at -60, compared to three decimal
        // places.
        Assert.Equal(0, rule.userLoader.transform.Find("Arm").GetComponent<RotationItem>().GetCurrentValue(), 3);
        Assert.Equal(-60, rule.userLoader.transform.Find("Arm").Find("Bucket").GetComponent<RotationItem>().GetCurrentValue(), 3);
    }

    [Fact]
    public void LoaderUnloadsThenTheTruckDrivesToTheExit()
    {
        GameScene scene = GameScene.Load(2);
        CarParkGameRule rule = scene.rule;
        Host.Run(7);
        // UnloadObject is sent only after the load has finished. The next 6 s cover the unload and
        // the hand-over to the truck.
        scene.Command("post UnloadObject");
        Host.Run(6);

        Assert.True(rule.userCar.canControl);
        Assert.False(rule.userLoader.canControl);
        Assert.Equal("Truck", rule.followCamera.target.root.name);
        Assert.Equal(rule.arrowTrigger.exitTarget, rule.arrowTrigger.GetArrowComponent.target);
        Assert.Equal(rule.userCar.transform, rule.arrowTrigger.GetArrowComponent.followtarget);
        // Handing over to the truck does not win the level, because the truck still has to reach
        // the exit.
        Assert.False(rule.hasWin);
    }

    [Fact]
    public void LoaderUnloadsAndTheLevelWinsWithoutAnEndPoint()
    {
        CarParkGameRule rule = GameScene.Load(3).rule;
        // The observer is attached after loading, so only notifications raised from here on are
        // recorded.
        Heard heard = new GameObject("Heard").AddComponent<Heard>();
        NotificationCenter.DefaultCenter.AddObserver(heard, "UnloadOres");
        NotificationCenter.DefaultCenter.AddObserver(heard, "Show");
        RunUntil(() => heard.names.Count > 0);
        Assert.Equal(new[] { "UnloadOres" }, heard.names);
        // Show should follow UnloadOres by about 0.5 s. RunUntil returns the elapsed time, and the
        // range allows for rounding to whole steps.
        Assert.InRange(RunUntil(() => heard.names.Count > 1), 0.45f, 0.55f);
        Assert.Equal(new[] { "UnloadOres", "Show" }, heard.names);

        // With no end point the level wins on its own. Time then runs at half speed.
        RunUntil(() => rule.hasWin);
        Assert.False(rule.userLoader.canControl);
        Assert.Equal(0.5f, TimeManager.scale);
    }

    [Fact]
    public void ClockRunsOnlyWhileAVehicleDrivesAndTimesOutOnce()
    {
        GameScene scene = GameScene.Load(1);
        CarParkGameRule rule = scene.rule;
        // 120 - 1.5 = 118.5 s left. The label shows whole seconds, so 1 min 58 s becomes "01:58".
        Host.Run(1.5f);
        Assert.InRange(rule.time, 118.4f, 118.5f);
        Assert.Equal("01:58", rule.uiCtrl.gameTimeText.text);

        // ParkComplete takes control away from the truck, so the clock must stay frozen for the
        // next second.
        scene.Command("post ParkComplete");
        Host.Run(1);
        Assert.InRange(rule.time, 118.4f, 118.5f);

        // Leaving 0.5 s on the clock and returning control makes the time run out during the 3 s
        // of frames.
        rule.time = 0.5f;
        scene.Command("post BusPeopleGoInOver");
        string log = Output(() => Host.Run(3));
        Assert.True(rule.isFail);
        Assert.Equal("Time Out!", rule.uiCtrl.infoText.text);
        Assert.True(rule.uiCtrl.fail.activeSelf);
        Assert.Equal(0, TimeManager.scale);
        // Exactly one TimeOut log line shows that the timeout fires once, even though frames keep
        // running after the clock reaches zero.
        Assert.Single(log.Split('\n'), line => line.Contains("TimeOut"));
    }

    [Fact]
    public void CrashTipsTheTruckAndFails()
    {
        GameScene scene = GameScene.Load(1);
        CarParkGameRule rule = scene.rule;
        // The crash checks below need no frames: the camera, control and time scale change as soon
        // as OutSide is posted.
        scene.Command("post OutSide");

        Assert.Equal("Dead", rule.followCamera.currentData.name);
        Assert.False(rule.userCar.canControl);
        Assert.Equal(0.5f, TimeManager.scale);
        // Raising the centre of mass to 5 units makes the body tip over.
        Assert.Equal(new Vector3(0, 5, 0), rule.userCar.GetComponent<Rigidbody>().centerOfMass);
        // The crash message must appear between 2.9 s and 3.1 s, and the fail panel by 5.1 s.
        Host.Run(2.9f);
        Assert.Equal("", rule.uiCtrl.infoText.text);
        Host.Run(0.2f);
        Assert.Equal("Your truck crashed!", rule.uiCtrl.infoText.text);
        Host.Run(2);
        Assert.True(rule.uiCtrl.fail.activeSelf);
    }

    [Fact]
    public void GoodsInTheTruckShowInTonnes()
    {
        GameScene scene = GameScene.Load(1);
        // The goods label shows the tonnage with a leading space and " t". Dropping 1 of 3 leaves
        // nowGoods at 2.
        scene.Command("goods 3");
        Assert.Equal(" 3 t", scene.rule.uiCtrl.goodText.text);
        scene.Command("drop 1");
        Assert.Equal(" 2 t", scene.rule.uiCtrl.goodText.text);
        Assert.Equal(2, scene.rule.nowGoods);
    }

    [Fact]
    public void MissionPointsLightTheFinalPointAfterTheLast()
    {
        GameScene scene = GameScene.Load(1);
        CarParkGameRule rule = scene.rule;
        // Parking switches to Camera2 and takes control away until the mission event arrives.
        scene.Command("post ParkComplete");
        Assert.Equal("Camera2", rule.followCamera.currentData.name);
        Assert.False(rule.userCar.canControl);

        // The first BusPeopleGoInOver completes mission one and returns control and Camera1. The
        // second reaches missionCount and activates the final point.
        scene.Command("post BusPeopleGoInOver");
        Assert.True(rule.userCar.canControl);
        Assert.Equal("Camera1", rule.followCamera.currentData.name);
        Assert.False(rule.finalPoint.activeSelf);
        scene.Command("post BusPeopleGoInOver");
        Assert.True(rule.finalPoint.activeSelf);
    }

    /// <summary>
    /// Loads level 1 with the given load and posts UnloadThings, leaving the level waiting for the
    /// unload button.
    /// </summary>
    static GameScene UnloadAtTheEnd(int goods)
    {
        GameScene scene = GameScene.Load(1);
        scene.Command("goods " + goods);
        scene.Command("post UnloadThings");
        return scene;
    }

    [Fact]
    public void UnloadAtTheEndTipsTheTruckAndCompletes()
    {
        GameScene scene = UnloadAtTheEnd(2);
        CarParkGameRule rule = scene.rule;
        Assert.False(rule.userCar.canControl);
        Assert.True(rule.unloadBtn.gameObject.activeSelf);

        // Pressing the button disables it, removes the hint object and switches to Camera5.
        scene.Command("click PressUnloadBtn");
        Assert.False(rule.unloadBtn.interactable);
        Assert.Null(GameObject.Find("UnloadHint"));
        Assert.Equal("Camera5", rule.followCamera.currentData.name);
        // The win must land between 1.4 s and 1.6 s after the press, by which time the tipper has
        // tilted to -45.
        Host.Run(1.4f);
        Assert.False(rule.hasWin);
        Host.Run(0.2f);
        Assert.True(rule.hasWin);
        Assert.Equal(-45, rule.userCar.GetComponentInChildren<RotationItem>().GetCurrentValue(), 3);
    }

    [Fact]
    public void WinScreenPaysStarsAboveTheBestAndGoods()
    {
        GameScene scene = UnloadAtTheEnd(2);
        CarParkGameRule rule = scene.rule;
        // Level 1's stored best is forced to 1 star, so only stars above it are paid.
        LevelData data = Main.Sington().GetNowLevelData(1);
        data.nowStars = 1;
        // With 60 s left, the star thresholds in the comment below decide the rating.
        rule.time = 60;
        scene.Command("click PressUnloadBtn");
        // The tipper drops the goods out of the bed; the bonus counts those delivered at UnloadThings.
        scene.Command("drop 2");
        Host.Run(4);

        CarParkUICtrl ui = rule.uiCtrl;
        Assert.True(ui.win.activeSelf);
        Assert.Equal(0, TimeManager.scale);
        // 60 s left beats g1st (20) and g2st (50) but not g3st (80): two stars, one above the best.
        Assert.NotNull(GameObject.Find("Star2"));
        Assert.Null(GameObject.Find("Star3"));
        Assert.Equal(2, data.nowStars);
        // Star bonus: 2 earned - 1 best = x1, at 50 per star on level 1, gives 50. Goods bonus: x2
        // at 10 each gives 20. The total of 70 is credited to money, and level 2 is unlocked.
        Assert.Equal("x1", ui.starCountInfo.text);
        Assert.Equal("50", ui.starTotalBonue.text);
        Assert.Equal("x2", ui.timeCountInfo.text);
        Assert.Equal("20", ui.timeTotalBonus.text);
        Assert.Equal("70", ui.totalBonus.text);
        Assert.Equal(70, Main.Sington().GetUserData().money);
        Assert.True(Main.Sington().GetNowLevelData(2).isunlcok);
        Assert.Null(GameObject.Find("WinOverButton"));
        // The button to leave the win screen appears only after a further delay of up to 2.5 s.
        Host.Run(2.5f);
        Assert.NotNull(GameObject.Find("WinOverButton"));

        // Level 4, the last in the table, has no next level to unlock and still pays: 2 stars × 80
        // and 2 goods × 20.
        scene = UnloadAtTheEnd(2);
        // nowlevel is changed after loading and before the press, so the payout uses level 4's
        // rates.
        Main.Sington().GetUserData().nowlevel = 4;
        scene.Command("click PressUnloadBtn");
        Host.Run(4);
        Assert.Equal("200", scene.rule.uiCtrl.totalBonus.text);
        Assert.Equal(200, Main.Sington().GetUserData().money);
    }

    [Fact]
    public void CameraCyclesOverViewsTheDriverCanUse()
    {
        GameScene scene = GameScene.Load(1);
        CarParkGameRule rule = scene.rule;
        List<string> views = new List<string>();
        // Each click moves to the next view the driver can use.
        for (int i = 0; i < 3; i++)
        {
            scene.Command("click CameraNextChange");
            views.Add(rule.followCamera.currentData.name);
        }
        // LoaderFirst is skipped: no loader drives on this level.
        Assert.Equal(new[] { "TruckFirst", "Camera2", "Camera1" }, views);

        // While parked, clicking keeps the view on Camera2.
        scene.Command("post ParkComplete");
        scene.Command("click CameraNextChange");
        Assert.Equal("Camera2", rule.followCamera.currentData.name);

        // Action views override the cycle. None returns to Camera1.
        rule.ToggleActionCameraView(ActionFlags.UnloadObject);
        Assert.Equal("UnloadView", rule.followCamera.currentData.name);
        rule.ToggleActionCameraView(ActionFlags.None);
        Assert.Equal("Camera1", rule.followCamera.currentData.name);
    }

    [Fact]
    public void PauseStopsTheClockUntilResumed()
    {
        GameScene scene = GameScene.Load(1);
        CarParkGameRule rule = scene.rule;
        scene.Command("click ShowPause");
        Assert.True(rule.uiCtrl.pause.activeSelf);
        float time = rule.time;
        // While paused, a second of frames must leave the clock unchanged.
        Host.Run(1);
        Assert.Equal(time, rule.time);

        scene.Command("click HidePause");
        // Hiding the pause restores the time scale at once. The panel is gone after the following
        // frames, and the clock runs again.
        Assert.Equal(1, TimeManager.scale);
        Host.Run(1);
        Assert.False(rule.uiCtrl.pause.activeSelf);
        Assert.True(rule.time < time);

        // Pausing has no effect while the truck is parked.
        scene.Command("post ParkComplete");
        scene.Command("click ShowPause");
        Assert.False(rule.uiCtrl.pause.activeSelf);
    }

    [Fact]
    public void MenuLevelSelectResetAndNextLevelGoThroughLoading()
    {
        // Runs the action plus 0.6 s of frames, keeps only the "[scene]" log lines, strips the
        // 8-character "[scene] " prefix and joins what remains with spaces.
        Func<Action, string> scenes = action => string.Join(" ", Output(() => { action(); Host.Run(0.6f); }).Split('\n').Where(l => l.StartsWith("[scene]")).Select(l => l.Substring(8).Trim()));
        CarParkGameRule rule = GameScene.Load(1).rule;
        Assert.Equal("Loading Game", scenes(rule.OnReset));
        Assert.Equal("Loading Cover", scenes(rule.OnMenu));
        Assert.Equal("Loading Garage", scenes(rule.OnLevelSelect));

        // From level 1 the next level goes through the Garage scene and advances nowlevel to 2.
        Assert.Equal("Loading Garage", scenes(rule.OnNextLevel));
        Assert.Equal(2, Main.Sington().GetUserData().nowlevel);
        // Level 4 is in another scene: no move forward.
        Main.Sington().GetUserData().nowlevel = 3;
        // From level 3 it goes to SceneSelect instead and leaves nowlevel at 3.
        Assert.Equal("Loading SceneSelect", scenes(rule.OnNextLevel));
        Assert.Equal(3, Main.Sington().GetUserData().nowlevel);
        Main.Sington().GetUserData().nowlevel = 4;
        // Level 4 is last, so it returns to Cover.
        Assert.Equal("Loading Cover", scenes(rule.OnNextLevel));
    }

    [Fact]
    public void TransmissionMovesTheGoodsAndHideArrowClearsIt()
    {
        GameScene scene = GameScene.Load(1);
        CarParkGameRule rule = scene.rule;
        scene.Command("goods 1");
        scene.Command("post TransmissionMove");
        // The conveyor is reached through its static instance, not through the rule.
        TransmissionControl conveyor = TransmissionControl.GetInstance();
        Assert.True(conveyor.inMoving);
        Assert.False(rule.userCar.canControl);
        Assert.Equal(rule.arrowTrigger.exitTarget, rule.arrowTrigger.GetArrowComponent.target);
        // Once the conveyor starts, the good is detached from the truck.
        Assert.Null(GameObject.Find("Good").transform.parent);
        Host.Run(4);
        Assert.False(conveyor.inMoving);
        // Within 4 s the conveyor stops at its end point.
        Assert.True(Near(conveyor.endPoint.position, conveyor.transform.position));

        scene.Command("post HideArrow");
        Assert.Null(rule.arrowTrigger.GetArrowComponent.followtarget);
        Assert.Null(rule.arrowTrigger.GetArrowComponent.target);
    }

    [Fact]
    public void CoinsShowTheBalanceAndOpenTheShop()
    {
        GameScene scene = GameScene.Load(1);
        // Money is set after loading. Half a second lets the coin label refresh.
        Main.Sington().GetUserData().money = 1234;
        Host.Run(0.5f);
        Assert.Equal("1234", scene.coins.text.text);

        // Opening the shop is delayed: the scene must not load within 0.9 s, but it has loaded by
        // 1.1 s.
        string log = Output(() => { scene.Command("click OnShop"); Host.Run(0.9f); });
        Assert.DoesNotContain("Shop", log);
        Host.Run(0.2f);
        Assert.Equal("Shop", Application.loadedLevelName);

        // Only the integer part is grouped in threes, and the decimals are kept. Three digits or
        // fewer are returned unchanged.
        Assert.Equal("1,234,567.89", Coins.ToSeparatedNumber("1234567.89"));
        Assert.Equal("123", Coins.ToSeparatedNumber("123"));
    }

    [Fact]
    public void ColorDoorCyclesRedGreenYellow()
    {
        GameScene.Load(1);
        Material material = GameObject.Find("ColorDoor").GetComponent<Renderer>().material;
        // Stops one step short of 0.3 s, where red at half intensity is expected. Colours are
        // compared as strings to avoid exact float equality.
        Host.Run(0.3f - Host.Step);
        Assert.Equal((Color.red * 0.5f).ToString(), material.color.ToString());
        Host.Run(0.3f);
        Assert.Equal((Color.green * 0.5f).ToString(), material.color.ToString());
        Host.Run(0.5f);
        // The cycle restarts from the door's first colour, two thirds of the way to red at 0.2 s.
        Assert.Equal(Color.Lerp(Color.white, Color.red * 0.5f, 2 / 3f).ToString(), material.color.ToString());
    }
}
