// Stand-in for the step graph plug-in (Visualization): a graph of keyed actions, each playing for a set time of engine time.
using System;
using System.Collections.Generic;
using QFramework;
using UnityEngine;

namespace Visualization;

public class VisualizationGraph : ScriptableObject
{
    public List<GraphAction> actions = new();
}

public class GraphAction : IAction
{
    public string key;
    public float playTime;
    private long left;
    public ActionStatus Status { get; private set; }
    public bool Paused { get; set; }

    internal void Play()
    {
        if (Status != ActionStatus.Started) Time.OnFrame.Add(Tick);
        Status = ActionStatus.Started;
        Paused = false;
        left = (long)(playTime * 1000);
    }

    private bool Tick()
    {
        if (Status != ActionStatus.Started) return true;
        if (!Paused) left -= (long)Math.Round(Time.deltaTime * 1000);
        if (left <= 0) Status = ActionStatus.Finished;
        return Status == ActionStatus.Finished;
    }
}

public class VisualizationExtensionManager
{
    public static readonly VisualizationExtensionManager Instance = new();
    private readonly Dictionary<string, GraphAction> actions = new();

    public void RegisterAction(VisualizationGraph graph)
    {
        foreach (var a in graph.actions) actions[a.key] = a;
    }

    public IAction GetAction(string key) => actions.GetValueOrDefault(key);

    public void GetAndStart(string key)
    {
        if (actions.TryGetValue(key, out var a)) a.Play();
    }

    public void Clear() => actions.Clear();
}
