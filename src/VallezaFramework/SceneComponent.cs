using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace VallezaFramework;

/// <summary>
/// A scene's logic, with named timed tasks on its coroutines.
/// </summary>
public abstract class SceneComponent : MonoBehaviour
{
    private readonly Dictionary<string, Coroutine> tasks = new();

    private void Awake()
    {
        ListenerFrameComponent.Instance.Register(this);
    }

    private void Start()
    {
        StartComponent();
    }

    private void OnDestroy()
    {
        EndComponent();
    }

    public virtual void StartComponent() { }

    public virtual void EndComponent() { }

    protected T GetEntity<T>(string name)
    {
        return EntityFrameComponent.Instance.GetEntity<T>(name);
    }

    // initAction at once, then action every interval seconds, count times (0: until deleted), then
    // endAction. A task under a taken name replaces it.
    protected void AddTask(string name, float interval, int count, UnityAction initAction, UnityAction endAction, UnityAction action)
    {
        DeleteTask(name);
        tasks[name] = StartCoroutine(RunTask(interval, count, initAction, endAction, action));
    }

    protected void DeleteTask(string name)
    {
        if (tasks.Remove(name, out var task)) StopCoroutine(task);
    }

    private IEnumerator RunTask(float interval, int count, UnityAction initAction, UnityAction endAction, UnityAction action)
    {
        initAction?.Invoke();
        for (int i = 0; count == 0 || i < count; i++)
        {
            yield return new WaitForSeconds(interval);
            action?.Invoke();
        }
        endAction?.Invoke();
    }
}
