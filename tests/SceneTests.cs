using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene and drives it with the example's commands and frames.
public class SceneTests
{
    private static readonly StepControllerSceneComponentListener steps = ListenerFrameComponent.Instance.stepControllerSceneComponent;
    private readonly StringWriter log = new();
    private static StepControllerSceneComponent C => Scene.StepController;

    public SceneTests()
    {
        // Captures everything Debug.Log and Program print, including the exceptions the host logs
        // instead of throwing.
        Console.SetOut(log);
        Scene.Load();
    }

    private static void Run(params string[] lines) => Array.ForEach(lines, Program.Do);
    private static T E<T>(string name) => EntityFrameComponent.Instance.GetEntity<T>(name);

    private static PostedStep[] Posted(int count)
    {
        // Posts arrive on other threads, so this waits up to five seconds for the count; on
        // timeout it returns what has come, and the test's assertions fail.
        SpinWait.SpinUntil(() => Scene.Server.Steps.Count >= count, 5000);
        return Scene.Server.Steps.ToArray();
    }

    private static void IconSteps()
    {
        // The 1.5 s wait leaves each step's one-second graph action time to finish before its icon
        // is clicked.
        for (int i = 1; i <= 5; i++) Run("wait 1.5", "icon " + i);
    }

    // The five icon steps, then the valve parts tapped in order.
    private static void FullRun()
    {
        IconSteps();
        Run("wait 2.1");
        // After the icon steps, only the first valve part should be tappable.
        Assert.Equal(new[] { true, false, false }, new[] { "fam_peij_177-3", "fam_peij_177-2", "zf73_sl" }.Select(n => E<Interactable>(n).enabled));
        Run("tap fam_peij_177-3", "wait 1.4");
        Assert.False(E<Interactable>("fam_peij_177-2").enabled);
        // 1.4 s after the first tap the second part is still disabled; the extra 0.2 s passes
        // before it is tapped.
        Run("wait 0.2", "tap fam_peij_177-2", "wait 1.6", "tap zf73_sl", "wait 1.6");
    }

    [Fact]
    public void OfflineStepsGoInOrderAndIgnoreClicksDuringTheGraphAction()
    {
        // The early click falls inside the graph action and must leave the step at 0. The
        // IsClickRight call below is the click that counts, and it is scored in the next frame.
        Run("mode Offline", "start", "icon 1", "wait 1.5");
        Assert.True(E<MeshOutline>("1").enabled);
        Assert.Equal(0, C.stepIndex);
        Assert.True(steps.IsClickRight(1));
        Run("wait 0.1");
        Assert.False(E<MeshOutline>("1").enabled);
        // Each of the six steps is worth 100/6, about 16.67.
        Assert.Equal(100f / 6, C.scoreList[0]);
        Run("wait 1.5");
        Assert.True(E<MeshOutline>("2").enabled);
        // 16.666… is shown with one decimal.
        Assert.Equal("当前分数：16.7", E<Text>("TimeOrScore").text);
        Assert.Equal("当前分数：16.7", E<Text>("EndText").text);
    }

    [Fact]
    public void WrongClicksCostAPointEachAndNeverGoBelowZero()
    {
        // Step 0 takes two wrong clicks before the right one, so it ends at 16.67 - 2 = 14.67.
        Run("mode Offline", "start", "wait 1.5", "icon 2", "icon 2", "icon 1", "wait 1.5");
        Assert.False(steps.IsClickRight(1));
        // Step 1 now takes 41 wrong clicks against its 16.67 points, so its score must stop at 0
        // rather than go negative.
        for (int i = 0; i < 40; i++) Run("icon 1");
        Run("icon 2", "wait 0.1");
        Assert.Equal(new[] { 100f / 6 - 2, 0 }, C.scoreList.Take(2));
        Assert.Equal(100f / 6 - 2, steps.GetTotalScore());
    }

    [Fact]
    public void ValveStepEndsAFullRunWithFullMarksShownAs100()
    {
        Run("mode Offline", "start");
        FullRun();
        // Expected resting heights after the valve animation, starting from 0.4482 and 0.1296666
        // at load.
        Assert.Equal(0.3717f, E<Transform>("fam_peij_177-3").localPosition.y);
        Assert.Equal(0.032f, E<Transform>("fm_zf_zz1").localPosition.y);
        Assert.Equal(100f / 6, C.scoreList[5]);
        // Six float shares of 100/6 sum to just under 100, yet the total must read exactly 100.
        Assert.True(C.scoreList.Aggregate((a, b) => a + b) < 100);
        Assert.Equal(100, steps.GetTotalScore());
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void InKindRunCountsDownOnceAfterARestartAndReportsEveryStep()
    {
        // Two starts must still give a single countdown, reading 29:58 after 2.5 s.
        Run("mode InKind", "start", "start", "wait 2.5");
        Assert.Equal("倒计时：29:58", E<Text>("TimeOrScore").text);
        FullRun();
        var posted = Posted(6);
        Assert.Equal(6, posted.Length);
        // Step numbers in the posts are 1-based, and scores are sent as float.ToString text.
        Assert.Contains(new PostedStep("1", (100f / 6).ToString(), "打开工具箱", (100f / 6).ToString()), posted);
        Assert.Contains(new PostedStep("6", (100f / 6).ToString(), "拆卸阀门", "100"), posted);
    }

    [Fact]
    public void ExamTimeEndStopsTheWaitingStepUnlessEndDeletedItsTask()
    {
        // 1802 s outlasts the 30-minute exam; after "end", no hint should appear.
        Run("mode InKind", "start", "end", "wait 1802");
        Assert.Null(E<Text>("HintText").text);
        Run("start", "wait 1802");
        Assert.Equal("考试时间结束", E<Text>("HintText").text);
        Assert.Equal(Color.red, E<Text>("HintText").color);
        // Once time is up, a right click must no longer advance the step.
        Run("icon 1", "wait 1");
        Assert.Equal(0, C.stepIndex);
    }

    [Fact]
    public void EndStopsTheTimerAndPutsTheValveBack()
    {
        Run("mode InKind", "start");
        IconSteps();
        // "end" comes while the valve step is under way, after the first part's tap.
        Run("wait 2.1", "tap fam_peij_177-3", "wait 1.6", "end", "wait 3");
        Assert.Equal("倒计时：29:49", E<Text>("TimeOrScore").text);
        Assert.Equal(0, C.scoreList[5]);
        Assert.False(E<Interactable>("fam_peij_177-2").enabled);
        Assert.Equal(0.4482f, E<Transform>("fam_peij_177-3").localPosition.y);
    }

    [Fact]
    public void SureSubmitsTheTotalOnlyWithFocusThenHides()
    {
        // Focus swaps the Sure images: Select is shown and NoSelect is hidden.
        Run("mode Offline", "start", "wait 1.5", "icon 1", "wait 0.1", "focus Sure on");
        Assert.True(GameObject.Find("SureSelect"));
        Assert.False(GameObject.Find("SureNoSelect"));
        // A press without focus must leave the panel up.
        Run("focus Sure off", "press Sure", "wait 0.3");
        Assert.True(GameObject.Find("SubmitScore"));
        // With focus, the panel must still be up at 0.2 s and gone by 0.3 s.
        Run("focus Sure on", "press Sure", "wait 0.2");
        Assert.True(GameObject.Find("SubmitScore"));
        Run("wait 0.1");
        Assert.False(GameObject.Find("SubmitScore"));
        // The submission posts as step "0", with the total at two decimals.
        Assert.Equal(new[] { new PostedStep("0", "16.67", "成绩提交", "16.67") }, Posted(1));
    }

    [Fact]
    public void CancelHidesAndSubmitsNothing()
    {
        // No "start" is run here: Cancel alone must hide the panel.
        Run("focus Cancel on", "press Cancel", "wait 0.3");
        Assert.False(GameObject.Find("SubmitScore"));
        Assert.Empty(Scene.Server.Steps);
    }
}
