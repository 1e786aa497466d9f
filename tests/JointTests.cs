/*
 * Tests the articulated-part components: sliding hydraulic items, rotation items, ordered
 * sequences, percent-target control, stretching lines and the loader's positioning animator. The
 * factories build bare objects with one axis set, and Step wraps an item in a JointItemConfigure
 * whose target runs from 0 to a maximum over a given time. Most tests call Host.Clear first so
 * that objects from earlier tests stop updating. The last test loads real levels instead.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class JointTests
{
    /// <summary>
    /// Slides on local y and uses its own transform as the support root.
    /// </summary>
    static HydraulicItem Slider(string name)
    {
        HydraulicItem item = new GameObject(name).AddComponent<HydraulicItem>();
        item.itemSupportRoot = item.transform;
        item.yAxis = true;
        return item;
    }

    /// <summary>
    /// Turns about x across 0–90 degrees, taking 1 s for the full range.
    /// </summary>
    static RotationItem Turner(string name)
    {
        RotationItem item = new GameObject(name).AddComponent<RotationItem>();
        item.xAxis = true;
        item.actionLimit = new Vector2(0, 90);
        item.actionTargetTime = 1;
        return item;
    }

    /// <summary>
    /// Builds a target range from 0 to max, reached in the given time.
    /// </summary>
    static JointItemConfigure Step(JointItem item, float max, float time)
    {
        return new JointItemConfigure { item = item, targetLimit = new Vector2(0, max), targetTime = time };
    }

    [Fact]
    public void HydraulicItemSlidesWithItsSubItemsAndCallsBackOnceAllEnd()
    {
        Host.Clear();
        HydraulicItem main = Slider("Main");
        HydraulicItem sub = Slider("Sub");
        main.subJointItem.Add(Step(sub, 1, 1));
        int calls = 0;
        // actionSpeed is the distance over the time: 2 units in 0.5 s gives 4.
        Step(main, 2, 0.5f).BeginAction(item => calls++);
        Assert.Equal(4, main.actionSpeed);

        Host.Run(0.6f);
        Assert.Equal(2, main.transform.localPosition.y, 3);
        // The callback is held back while the sub item, which needs 1 s for 1 unit, is still
        // moving.
        Assert.Equal(0, calls);
        Host.Run(0.5f);
        Assert.Equal(1, sub.transform.localPosition.y, 3);
        // The callback fires once, after both items have finished.
        Assert.Equal(1, calls);

        // With limits 1 to 3, 50% maps to 1 + 0.5 × 2 = 2. A request of 150% is clamped to 100.
        main.actionLimit = new Vector2(1, 3);
        main.SetPercentValue(50);
        Assert.Equal(2, main.transform.localPosition.y, 3);
        Assert.Equal(50, main.GetCurrentValuePercent());
        main.SetPercentValue(150);
        Assert.Equal(100, main.GetCurrentValuePercent());
    }

    [Fact]
    public void HydraulicItemAimsItsHalvesAtEachOtherAfterTheArmTurns()
    {
        Host.Clear();
        RotationItem arm = Turner("Arm");
        HydraulicItem cylinder = new GameObject("Cylinder").AddComponent<HydraulicItem>();
        cylinder.itemSupportRoot = new GameObject("Root").transform;
        cylinder.itemSupportTarget = new GameObject("Target").transform;
        cylinder.itemSupportTarget.parent = arm.transform;
        cylinder.itemSupportTarget.localPosition = new Vector3(0, 0, 2);
        cylinder.itemSupportRotationTarget = new[] { arm };
        cylinder.itemSupportRotationTargetCurrentValue = new float[1];
        cylinder.zAxis = true;
        cylinder.actionDirection = 1;

        // 50% of 0–90 turns the arm 45 degrees. One frame then lets the cylinder aim both halves
        // along the line from root to target.
        arm.SetPercentValue(50);
        Host.Run(Host.Step);
        Vector3 aim = cylinder.itemSupportTarget.position - cylinder.itemSupportRoot.position;
        // The target at (0, 0, 2) rotated 45 degrees about x lands at (0, -1.414, 1.414).
        Assert.True(GameTests.Near(new Vector3(0, -1.414f, 1.414f), cylinder.itemSupportTarget.position));
        Assert.InRange(Vector3.Angle(cylinder.itemSupportRoot.forward, aim), 0, 0.1f);
        Assert.InRange(Vector3.Angle(cylinder.itemSupportTarget.forward, aim), 0, 0.1f);

        // Started after the arm turned, a Word3D item takes a small step from its root's rotation
        // (30° about x).
        HydraulicItem word3D = new GameObject("Word3D").AddComponent<HydraulicItem>();
        word3D.itemSupportRoot = word3D.transform;
        word3D.itemSupportTarget = cylinder.itemSupportTarget;
        word3D.itemSupportRotationTarget = new[] { arm };
        word3D.itemSupportRotationTargetCurrentValue = new float[1];
        word3D.hydraulicType = HydraulicType.Word3D;
        word3D.zAxis = true;
        word3D.actionDirection = 1;
        word3D.transform.localPosition = new Vector3(0, 1, 0);
        word3D.transform.localRotation = Quaternion.Euler(30, 0, 0);
        word3D.Init();
        // A 30-degree rotation about x points forward at (0, -0.5, 0.866). The 10-degree tolerance
        // allows for the small step the item takes.
        Assert.InRange(Vector3.Angle(new Vector3(0, -0.5f, 0.866f), word3D.transform.forward), 0, 10);
    }

    [Fact]
    public void SequenceRunsItsStepsInOrderBesideTheSynchronizedOnes()
    {
        Host.Clear();
        RotationItem first = Turner("First");
        RotationItem second = Turner("Second");
        RotationItem beside = Turner("Beside");
        JointItemSequenceAction sequence = new GameObject("Sequence").AddComponent<JointItemSequenceAction>();
        sequence.sequenceAction.Add(Step(first, 90, 1));
        sequence.sequenceAction.Add(Step(second, 90, 1));
        sequence.sequenceActionSynchronization.Add(Step(beside, 90, 3));
        // Init runs before the sequence starts.
        sequence.Init();
        int calls = 0;
        sequence.BeginSequenceAction(() => calls++);

        // At 0.5 s the first step and the synchronized item are moving, while the second step
        // waits.
        Host.Run(0.5f);
        Assert.Equal(new[] { 1, 0, 1 }, new[] { first, second, beside }.Select(item => item.actionDirection));
        // Starting again while the sequence runs is ignored, so this callback never adds 10.
        sequence.BeginSequenceAction(() => calls += 10);
        Host.Run(0.6f);
        Assert.Equal(90, first.GetCurrentValue(), 3);
        Assert.Equal(1, second.actionDirection);
        // At 2.1 s both ordered steps are done and the callback has fired once. The 3 s
        // synchronized item is still turning, so completion does not wait for it.
        Host.Run(1);
        Assert.Equal(1, calls);
        Assert.False(sequence.inSequenceActionState);
        Assert.Equal(1, beside.actionDirection);
        // Turning 90 degrees about x points the first item's forward axis straight down.
        Assert.InRange(Vector3.Angle(first.transform.forward, Vector3.down), 0, 0.1f);
    }

    [Fact]
    public void TargetPercentControlStepsToTheTargetOrSetsItAtOnce()
    {
        Host.Clear();
        HydraulicItem slider = Slider("Slider");
        slider.actionLimit = new Vector2(0, 100);
        JointItemTargetPercentControl control = slider.gameObject.AddComponent<JointItemTargetPercentControl>();
        control.hydraulicItem = slider;
        // Crossing the full range in 10/3 s gives 30% per second, so 15% after 0.5 s. The 20%
        // target is reached before 1 s.
        control.SetSpeedByTime(10 / 3f);
        control.SetTargetValue(20);

        Host.Run(0.5f);
        Assert.True(control.isInAction);
        Assert.Equal(15, slider.GetCurrentValuePercent());
        Host.Run(0.5f);
        Assert.False(control.isInAction);
        Assert.Equal(20, slider.GetCurrentValuePercent());

        RotationItem turner = Turner("Turner");
        JointItemTargetPercentControl rotationControl = turner.gameObject.AddComponent<JointItemTargetPercentControl>();
        rotationControl.rotationItem = turner;
        // Passing true sets the value at once: 50% of 0–90 is 45 degrees.
        rotationControl.SetTargetValue(50, true);
        Assert.Equal(45, turner.GetCurrentValue(), 3);
        Assert.Equal(50, turner.GetCurrentValuePercent());
    }

    [Fact]
    public void LineItemStretchesToItsEndOnlyWhileAnArmTurns()
    {
        Host.Clear();
        RotationItem arm = Turner("Arm");
        LineItem line = new GameObject("Line").AddComponent<LineItem>();
        line.itemRoot = line.transform;
        line.targetConnect = new GameObject("End").transform;
        line.targetConnect.position = new Vector3(0, 3, 0);
        line.targetRotationItem = new[] { arm };
        line.xAxis = true;
        // The end is 3 units away, and 3 / 1.5 = 2 gives the expected x scale.
        line.unitLenght = 1.5f;
        line.actionDirection = 1;
        line.Init();

        // The line does not update while the arm is idle, so its scale stays 1.
        Host.Run(0.1f);
        Assert.Equal(1, line.transform.localScale.x);
        // Starting the arm makes the line stretch to its end and point its right axis at it within
        // one frame.
        arm.BeginAction(1, null);
        Host.Run(Host.Step);
        Assert.Equal(2, line.transform.localScale.x, 3);
        Assert.InRange(Vector3.Angle(line.transform.right, Vector3.up), 0, 0.1f);
    }

    [Fact]
    public void LoaderAnimatorPinsTheLoaderAndDrivesItForwardAndBack()
    {
        CarParkGameRule rule = GameScene.Load(3).rule;
        LoaderAnimator animator = rule.userLoader.GetComponentInChildren<LoaderAnimator>();
        // The loader is moved away, and one step pins it back to (-10, 0, 0).
        rule.userLoader.transform.position = new Vector3(5, 0, 5);
        Host.Run(Host.Step);
        Assert.True(GameTests.Near(new Vector3(-10, 0, 0), rule.userLoader.transform.position));

        GameTests.RunUntil(() => animator.carForwardOrBackward);
        // The first forward drive targets (-6, 0, 0) with the wheels turning forward. They stop
        // once the drive ends.
        Assert.True(GameTests.Near(new Vector3(-6, 0, 0), animator.targetAiPosition.position));
        Assert.All(animator.wheelRotationAdjustList, wheel => Assert.True(wheel.rotationSpeed > 0));
        GameTests.RunUntil(() => !animator.carForwardOrBackward);
        Assert.All(animator.wheelRotationAdjustList, wheel => Assert.Equal(0, wheel.rotationSpeed));
        // Back from the stop stage (UnloadPosition1, 3 units off, facing +x) by carMoveOffset.
        GameTests.RunUntil(() => animator.carForwardOrBackward);
        Assert.True(GameTests.Near(new Vector3(-7, 0, 0), animator.targetAiPosition.position));
        Assert.All(animator.wheelRotationAdjustList, wheel => Assert.True(wheel.rotationSpeed < 0));

        // Loading adds loaderForwardOffset; a stop stage over 5 units off is left for the loader itself.
        GameScene scene = GameScene.Load(2);
        animator = scene.rule.userLoader.GetComponentInChildren<LoaderAnimator>();
        GameTests.RunUntil(() => animator.carForwardOrBackward);
        // On the load level the forward target is (-10, 0, 18).
        Assert.True(GameTests.Near(new Vector3(-10, 0, 18), animator.targetAiPosition.position));
        GameTests.RunUntil(() => scene.rule.userLoader.canControl);
        scene.Command("post UnloadObject");
        GameTests.RunUntil(() => !animator.carForwardOrBackward);
        GameTests.RunUntil(() => animator.carForwardOrBackward);
        // After UnloadObject the backward target is 4 units along -z from the loader's current
        // position.
        Assert.True(GameTests.Near(scene.rule.userLoader.transform.position - new Vector3(0, 0, 4), animator.targetAiPosition.position));
    }
}
