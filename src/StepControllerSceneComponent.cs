/*
 * Runs a scored, timed sequence of operation steps. StartOperation resets scores and timers and
 * starts the first step; each step runs its graph action, then waits for the matching icon click,
 * or on step fmIndex for the three-part valve click chain, before scoring the step and moving on.
 * IsClickRight records every icon click against the current step, and those clicks lower that
 * step's score. A repeating timer task counts time down and clickTime up, while Update shows
 * either the countdown or the running score. EndOperation stops the timers and the coroutine and
 * returns the valve parts to their start state.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using QFramework;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Visualization;

public class StepControllerSceneComponent : SceneComponent
{
    /// <summary>
    /// One entry per step, in step order; its count sets both the number of steps and each step's
    /// maximum score, which is 100 divided by that count.
    /// </summary>
    [SerializeField] public List<IconDesctription> iconDescriptionList = new List<IconDesctription>();
    /// <summary>
    /// Score earned per step, indexed like iconDescriptionList; StartOperation refills it with
    /// zeros so every step has a slot before it is scored.
    /// </summary>
    public List<float> scoreList = new List<float>();
    public VisualizationGraph graph;
    public int stepIndex;
    private int clickCount = 0; //此步骤点击次数，点击一次，此步骤分数减1
    public int clickTime = 0; //无需操作，操作时间归0，方便下一步骤计时
    private int time; //倒计时
    private int testTime;
    private bool startTime = false; //开启计时器
    private bool isClickRight = false;
    private Coroutine startNextStep;
    private bool isFMClick = false;
    /// <summary>
    /// Step index at which the valve click chain, not an icon click, completes the step.
    /// </summary>
    public int fmIndex = 0;
    /// <summary>
    /// Graph action of the current step; StartNextStep waits on its status and EndOperation pauses
    /// it.
    /// </summary>
    private IAction action;

    public override void StartComponent()
    {
        // Graph actions are registered here and again in StartOperation, because EndComponent and
        // EndOperation both clear the manager.
        if (graph)
        {
            VisualizationExtensionManager.Instance.RegisterAction(graph);
        }
    }

    public override void EndComponent()
    {
        startTime = false;
        VisualizationExtensionManager.Instance.Clear();
    }

    [AddListenerEvent]
    private void StartOperation()
    {
        if (graph)
        {
            VisualizationExtensionManager.Instance.RegisterAction(graph);
        }

        startTime = true;
        // 1800 makes TimeTrans show 30:00 at the start (1800 / 60 = 30 minutes, 1800 % 60 = 0
        // seconds).
        time = 1800;
        // The repeating tick raises clickTime only while startTime holds, but decrements time on
        // every tick.
        AddTask("计时器", 1, 0, null, null, () =>
        {
            if (startTime)
            {
                clickTime++;
            }

            time--;
        });
        scoreList.Clear();
        for (int i = 0; i < iconDescriptionList.Count; i++)
        {
            scoreList.Add(0);
        }

        // StartNextStepEvent starts the first step only because startTime was already set true
        // above.
        stepIndex = 0;
        StartNextStepEvent();
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind)
        {
            testTime = 0;
            // Exam mode adds a second counter; once it passes 1800, startTime goes false, which
            // stops the countdown display and the clickTime count and keeps the step waits, which
            // require startTime, from completing.
            AddTask("考试时间", 1, 0, null, null, () =>
            {
                testTime += 1;
                if (testTime > 1800)
                {
                    EntityFrameComponent.Instance.GetEntity<Text>("HintText").text = "考试时间结束";
                    EntityFrameComponent.Instance.GetEntity<Text>("HintText").color = Color.red;
                    startTime = false;
                }
            });
        }
        // Each valve part is reparented before its localPosition is set, so the coordinates are in
        // FMParent's space.
        GetEntity<Transform>("fam3").SetParent(GetEntity<Transform>("FMParent"));
        GetEntity<Transform>("fam2").SetParent(GetEntity<Transform>("FMParent"));
        GetEntity<Transform>("famen1").SetParent(GetEntity<Transform>("FMParent"));
        GetEntity<Transform>("fam3").localPosition = new Vector3(-3.6375f,0.1258f,-3.0344f);
        GetEntity<Transform>("fam2").localPosition = new Vector3(-3.861f,0.5786999f,-3.1054f);
        GetEntity<Transform>("famen1").localPosition = new Vector3(-3.9076f,1.0534f,-3.4767f);
        
        // Clears the valve-step flag from a previous run so step fmIndex waits for a new click
        // chain.
        isFMClick = false;
    }

    [AddListenerEvent]
    private void EndOperation()
    {
        StopTask();
        if (action != null) action.Paused = true;
        if (startNextStep != null) StopCoroutine(startNextStep);
        VisualizationExtensionManager.Instance.GetAndStart("-1");
        VisualizationExtensionManager.Instance.Clear();
        DeleteTask("考试时间");
        // All three valve parts are disabled and lose their handlers whatever stage the chain
        // reached, and deleting the one-shot tasks keeps a pending 1.5-second callback from
        // re-enabling the next part.
        ComponentDisable("fam_peij_177-3", false, OnFMClick1);
        ComponentDisable("fam_peij_177-2", false, OnFMClick2);
        ComponentDisable("zf73_sl", false, OnFMClick3);
        DeleteTask("OnFMClick1");
        DeleteTask("OnFMClick2");
        // Zero-duration tweens snap the parts back to their starting heights, undoing the moves
        // made by the click handlers.
        GetEntity<Transform>("fam_peij_177-3").DOLocalMoveY(0.4482f,0f);
        GetEntity<Transform>("fam_peij_177-2").DOLocalMoveY(0.4482f,0f);
        GetEntity<Transform>("fm_zf_zz1").DOLocalMoveY(0.1296666f,0f);
    }
    [AddListenerEvent]
    private void StopTask()
    {
        startTime = false;
        DeleteTask("计时器");
    }

    private void Update()
    {
        // Runs every frame: every model except Offline shows the countdown, and Offline shows the
        // running score to one decimal.
        if (startTime)
        {
            if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() != OperationModel.Offline)
            {
                ListenerFrameComponent.Instance.intercom.ShowTimeOrScore("倒计时：" + TimeTrans());
                ListenerFrameComponent.Instance.report.SetEndText("倒计时：" + TimeTrans());
            }
            else
            {
                ListenerFrameComponent.Instance.intercom.ShowTimeOrScore("当前分数：" + GetTotalScore().ToString("f1"));
                ListenerFrameComponent.Instance.report.SetEndText("当前分数：" + GetTotalScore().ToString("f1"));
            }
        }
    }

    [AddListenerEvent]
    private void StartNextStepEvent()
    {
        // Stopping the previous coroutine first means only one step sequence runs at a time.
        if (startNextStep != null) StopCoroutine(startNextStep);
        if (stepIndex < iconDescriptionList.Count && startTime)
        {
            startNextStep = StartCoroutine(StartNextStep());
        }
    }

    private IEnumerator StartNextStep()
    {
        action = VisualizationExtensionManager.Instance.GetAction(stepIndex.ToString());
        VisualizationExtensionManager.Instance.GetAndStart(stepIndex.ToString());
        // Wait for this step's graph action to finish before the icon is highlighted and clicks
        // count. clickCount and isClickRight are reset only after the wait, so clicks made during
        // the action are discarded.
        yield return new WaitUntil(() => { return action.Status == ActionStatus.Finished; });
        clickCount = 0;
        isClickRight = false;
        // Only positive icon indexes are highlighted; the index's string is the entity name of the
        // icon.
        if (iconDescriptionList[stepIndex].iconIndex > 0)
        {
            ListenerFrameComponent.Instance.iconMenuControllerComponent.SetHighLightTask(GetEntity<Transform>(iconDescriptionList[stepIndex].iconIndex.ToString()).gameObject, true);
        }

        // On the valve step the first part is enabled; its handler enables the next part after 1.5
        // seconds, and so on, until OnFMClick3 sets isFMClick.
        if (stepIndex == fmIndex && !isFMClick)
        {
            isFMClick = false;
            ComponentDisable("fam_peij_177-3", true, OnFMClick1);
        }

        // Ordinary steps end on a correct icon click and the valve step only on the finished click
        // chain; both also need startTime still true.
        yield return new WaitUntil(() => (stepIndex != fmIndex && isClickRight && startTime) || (stepIndex==fmIndex&& isFMClick && startTime));
        ListenerFrameComponent.Instance.iconMenuControllerComponent.StopHighLightTask();
        // The first click is free. With 4 steps each is worth 25, so 1 click scores 25, 3 clicks
        // score 23, and 26 or more clicks score 0 after clamping.
        scoreList[stepIndex] = (100f / iconDescriptionList.Count - (clickCount - 1)) >= 0 ? (100f / iconDescriptionList.Count - (clickCount - 1)) : 0;
        // In exam mode each finished step is sent with its one-based number, its score, its
        // description and the running total.
        if (ListenerFrameComponent.Instance.modelSelect.GetOperationModel() == OperationModel.InKind)
            ListenerFrameComponent.Instance.cloudPlatformSceneComponent.ExpStep((stepIndex+1).ToString(),scoreList[stepIndex].ToString(), iconDescriptionList[stepIndex].description,GetTotalScore().ToString());
        isClickRight = false;
        stepIndex++;
        // After the last step stepIndex equals the count, and StartNextStepEvent's stricter check
        // starts no further step.
        if (stepIndex <= iconDescriptionList.Count)
        {
            StartNextStepEvent();
        }
    }
    [AddListenerEvent]
    private bool IsClickRight(int clickIndex)
    {
        // Every click, right or wrong, resets clickTime and counts against the current step; the
        // result is kept for StartNextStep's wait.
        clickTime = 0;
        clickCount++;
        return isClickRight = (clickIndex == iconDescriptionList[stepIndex].iconIndex);
    }
    [AddListenerEvent]
    private float GetTotalScore()
    {
        float totalScore = 0;
        foreach (var score in scoreList)
        {
            totalScore += score;
        }
        // A total of 99.9 or more is rounded up to 100. This covers float rounding in sums like 3 ×
        // 33.33 = 99.99.
        if (totalScore>=99.9f)totalScore = 100;
        return totalScore;
    }

    private string TimeTrans()
    {
        int minTime = 0;
        int secondTime = 0;
        // For example, time 75 gives 1 minute and 15 seconds, shown as 01:15.
        minTime = time / 60;
        secondTime = time % 60;
        return minTime.ToString("D2") + ":" + secondTime.ToString("D2");
    }
    [System.Serializable]
    public class IconDesctription
    {
        public int iconIndex;
        public string description;
    }

    /// <summary>
    /// First link of the valve chain: it locks this part and spins it a full turn while lowering it
    /// over 1.5 seconds, then enables the second part when the one-shot task fires.
    /// </summary>
    private void OnFMClick1()
    {
        ComponentDisable("fam_peij_177-3", false, OnFMClick1);
        GetEntity<Transform>("fam_peij_177-3")
            .DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        GetEntity<Transform>("fam_peij_177-3").DOLocalMoveY(0.3717f,1.5f);
        AddTask("OnFMClick1", 1.5f, 1,null,null, () =>
        {
            ComponentDisable("fam_peij_177-2", true, OnFMClick2);
        });
    }

    /// <summary>
    /// Same as OnFMClick1 for the second part, enabling the third part afterwards.
    /// </summary>
    private void OnFMClick2()
    {
        ComponentDisable("fam_peij_177-2", false, OnFMClick2);
        GetEntity<Transform>("fam_peij_177-2")
            .DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        GetEntity<Transform>("fam_peij_177-2").DOLocalMoveY(0.3717f,1.5f);
        AddTask("OnFMClick2", 1.5f, 1,null,null, () =>
        {
            ComponentDisable("zf73_sl", true, OnFMClick3);
        });
    }

    private void OnFMClick3()
    {
        // Setting clickCount to 1 gives the valve step its full share in the score formula,
        // however many icon clicks came before.
        clickCount = 1;
        isFMClick = true;
        ComponentDisable("zf73_sl", false, OnFMClick3);
        GetEntity<Transform>("zf73_sl")
            .DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        GetEntity<Transform>("fm_zf_zz1").DOLocalMoveY(0.032f,1.5f);
    }
    /// <summary>
    /// Turns highlight, interaction, bounds and collider on or off together, and adds or removes
    /// the handler on both the click and the touch-start event, so either input triggers it once
    /// enabled. The first interactable event's receiver must be a touch receiver; otherwise the
    /// cast yields null and the listener call throws.
    /// </summary>
    private void ComponentDisable(string objName, bool enable, UnityAction action)
    {
        GetEntity<MeshOutline>(objName).enabled = enable;
        GetEntity<Interactable>(objName).enabled = enable;
        GetEntity<BoundingBox>(objName).enabled = enable;
        GetEntity<BoxCollider>(objName).enabled = enable;
        if (enable)
        {
            GetEntity<Interactable>(objName).OnClick.AddListener(action);
            (GetEntity<Interactable>(objName).InteractableEvents[0].Receiver as
                InteractableOnTouchReceiver).OnTouchStart.AddListener(action);
        }
        else
        {
            GetEntity<Interactable>(objName).OnClick.RemoveListener(action);
            (GetEntity<Interactable>(objName).InteractableEvents[0].Receiver as
                InteractableOnTouchReceiver).OnTouchStart.RemoveListener(action);
        }
    }
}
