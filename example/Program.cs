/*
 * Reads commands from standard input, one per line, and plays each against the loaded scene as a
 * user would, until input ends. Do splits a line at spaces. The first word picks the action, and
 * the second usually names a scene object whose Interactable it drives, or gives a number. Only
 * "wait" advances engine time, in 0.1-second frames, so timers, tweens and graph actions move only
 * there. A failing command is logged and the loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;

// The Unity host: loads the scene and runs each input line as the user would; only "wait" runs frames.
public static class Program
{
    /// <summary>
    /// Calls through this listener resolve at call time, so they work only once a component named
    /// StepControllerSceneComponent has registered, which Scene.Load brings about.
    /// </summary>
    private static readonly StepControllerSceneComponentListener steps = ListenerFrameComponent.Instance.stepControllerSceneComponent;

    public static void Main()
    {
        Scene.Load();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try { Do(line.Trim()); }
            catch (Exception e) { Debug.Log(e); }
        }
        Thread.Sleep(1000); // lets the posts still on their way reach the platform stand-in
        Scene.Unload();
    }

    public static void Do(string line)
    {
        var a = line.Split(' ');
        // Null when there is no second word or no active object of that name; "tap", "focus" and
        // "press" then throw, and Main logs the exception.
        var button = a.Length > 1 ? GameObject.Find(a[1])?.GetComponent<Interactable>() : null;
        switch (a[0])
        {
            case "mode": E<ModelSelect>("ModelSelect").operationModel = Enum.Parse<OperationModel>(a[1]); break;
            case "start": steps.StartOperation(); break;
            case "end": steps.EndOperation(); break;
            case "stop": steps.StopTask(); break;
            case "next": steps.StartNextStepEvent(); break;
            case "icon": Console.WriteLine(steps.IsClickRight(int.Parse(a[1])) ? "right" : "wrong"); break;
            case "tap":
                // Taps on a disabled Interactable are dropped.
                if (button.enabled) button.OnClick.Invoke();
                break;
            case "focus":
                // Receivers are read from fixed slots as Scene.Load adds them: 0 is focus and 1 is
                // press. A valve part, built with only a touch receiver at 0, fails the cast.
                button.HasFocus = a[2] == "on";
                var focus = (InteractableOnFocusReceiver)button.InteractableEvents[0].Receiver;
                (button.HasFocus ? focus.OnFocusOn : focus.OnFocusOff).Invoke();
                break;
            case "press":
                var press = (InteractableOnPressReceiver)button.InteractableEvents[1].Receiver;
                press.OnPress.Invoke();
                press.OnRelease.Invoke();
                break;
            case "wait":
                // Seconds become whole 0.1 s frames, rounded: "wait 1.5" runs 15 frames and "wait
                // 0.04" runs none. Invariant culture keeps the dot as the decimal separator.
                for (int n = (int)Math.Round(float.Parse(a[1], CultureInfo.InvariantCulture) * 10); n > 0; n--) Time.Frame(0.1f);
                break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    private static void Show()
    {
        var c = Scene.StepController;
        var hint = E<Text>("HintText");
        Console.WriteLine($"[{Time.time:f1}s] intercom {E<Text>("TimeOrScore").text} | report {E<Text>("EndText").text} | hint {hint.text} {hint.color}");
        // Index 0 marks the valve step, which has no icon object, so it is dropped before the
        // lookup.
        Console.WriteLine("  lit icons: " + string.Join(",", c.iconDescriptionList.Select(d => d.iconIndex).Where(i => i > 0 && E<MeshOutline>(i.ToString()).enabled)));
        Console.WriteLine($"  scores: {string.Join(" ", c.scoreList.Select(s => s.ToString("f2")))} | total {steps.GetTotalScore():f2}");
        // The ?. on MeshOutline covers fm_zf_zz1, which Scene.Load builds without one.
        foreach (var n in new[] { "fam_peij_177-3", "fam_peij_177-2", "zf73_sl", "fm_zf_zz1" })
            Console.WriteLine($"  {n}: y {E<Transform>(n).localPosition.y:f4}" + (E<MeshOutline>(n)?.enabled == true ? ", enabled" : ""));
        // Find sees only active objects, so this reports whether SubmitScore is active.
        Console.WriteLine("  SubmitScore " + (GameObject.Find("SubmitScore") ? "shown" : "hidden"));
    }

    private static T E<T>(string name) => EntityFrameComponent.Instance.GetEntity<T>(name);
}
