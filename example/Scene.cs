using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Visualization;

// The scene file's content, built in code, and the platform stand-in; a load first destroys the last.
public static class Scene
{
    public static CloudPlatformServer Server;
    public static StepControllerSceneComponent StepController;
    private static readonly List<GameObject> made = new();

    public static void Load()
    {
        Unload();
        Server = new CloudPlatformServer();
        foreach (var name in new[] { "FMParent", "fam3", "fam2", "famen1" }) Make(name);
        Make("HintText", null, typeof(Text));
        // localPosition is a field of struct type, so its y can be set in place.
        Make("fm_zf_zz1").transform.localPosition.y = 0.1296666f;
        foreach (var name in new[] { "fam_peij_177-3", "fam_peij_177-2", "zf73_sl" })
        {
            var part = Make(name, null, typeof(MeshOutline), typeof(Interactable), typeof(BoundingBox), typeof(BoxCollider));
            part.transform.localPosition.y = 0.4482f;
            part.GetComponent<Interactable>().InteractableEvents.Add(new() { Receiver = new InteractableOnTouchReceiver() });
            // Transform is not a Behaviour, so it alone stays untouched; the Interactable,
            // outline, box and collider all start disabled.
            foreach (var b in part.GetComponents<Behaviour>()) b.enabled = false;
        }

        Make("ModelSelect").AddComponent<ModelSelect>();
        var intercom = Make("Intercom");
        Make("TimeOrScore", intercom, typeof(Text));
        // Added after its TimeOrScore child, because Awake runs inside AddComponent and InitView
        // looks the child up by name; Report and SubmitScore follow the same order.
        intercom.AddComponent<Intercom>();
        var report = Make("Report");
        Make("EndText", report, typeof(Text));
        report.AddComponent<Report>();
        var submit = Make("SubmitScore");
        foreach (var button in new[] { "Sure", "Cancel" })
        {
            // Focus must take slot 0 and press slot 1, because Program reads the receivers by
            // those indices.
            var events = Make(button, submit, typeof(Interactable), typeof(PressableButtonHoloLens2)).GetComponent<Interactable>().InteractableEvents;
            events.Add(new() { Receiver = new InteractableOnFocusReceiver() });
            events.Add(new() { Receiver = new InteractableOnPressReceiver() });
            Make(button + "NoSelect", submit, typeof(Image));
            Make(button + "Select", submit, typeof(Image)).SetActive(false);
        }
        submit.AddComponent<SubmitScore>();

        var components = Make("SceneComponents", null, typeof(AudioSource), typeof(IconMenuControllerComponent));
        var audio = components.AddComponent<ButtonAudioSceneComponent>();
        audio.audioSource = components.GetComponent<AudioSource>();
        audio.pressClip = new AudioClip { name = "按下音效" };
        audio.unpressClip = new AudioClip { name = "抬起音效" };
        // Each Load points the posting component at the new server's address.
        components.AddComponent<CloudPlatformSceneComponent>().url = Server.Url;
        StepController = components.AddComponent<StepControllerSceneComponent>();
        StepController.graph = new VisualizationGraph();
        // Five icon steps, each with its icon named by its index, then the valve step.
        var descriptions = new[] { "打开工具箱", "佩戴防护手套", "关闭进水阀", "泄放管道余压", "松开阀盖螺栓", "拆卸阀门" };
        // The valve step comes last: with six descriptions, fmIndex is 5.
        StepController.fmIndex = descriptions.Length - 1;
        for (int i = 0; i < descriptions.Length; i++)
        {
            // Icons are numbered from 1 so that 0 can mark the valve step: steps 0 to 4 get icons
            // 1 to 5, and step 5 gets 0.
            int icon = i == StepController.fmIndex ? 0 : i + 1;
            // Only icon steps get an outline object, named by its number and starting unlit.
            if (icon > 0) Make(icon.ToString(), null, typeof(MeshOutline)).GetComponent<MeshOutline>().enabled = false;
            StepController.iconDescriptionList.Add(new() { iconIndex = icon, description = descriptions[i] });
            // Graph actions are keyed by step index; icon steps play for 1 second and the valve
            // step for 2.
            StepController.graph.actions.Add(new() { key = i.ToString(), playTime = icon > 0 ? 1 : 2 });
        }
        StepController.graph.actions.Add(new() { key = "-1", playTime = 1 });
    }

    public static void Unload()
    {
        // Destroy runs OnDestroy on each behaviour, which for scene components calls EndComponent.
        foreach (var obj in made) UnityEngine.Object.Destroy(obj);
        made.Clear();
        // Null before the first Load.
        Server?.Stop();
    }

    private static GameObject Make(string name, GameObject parent = null, params Type[] components)
    {
        var obj = new GameObject(name, components);
        // A null parent leaves the object at the root.
        obj.transform.SetParent(parent?.transform);
        made.Add(obj);
        return obj;
    }
}
