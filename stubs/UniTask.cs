// Stand-in for UniTask (Cysharp.Threading.Tasks): a delay awaited on the engine's frame loop.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Cysharp.Threading.Tasks;

public readonly struct UniTask(long end) : INotifyCompletion
{
    public static UniTask Delay(int milliseconds) => new(Time.ms + milliseconds);
    public UniTask GetAwaiter() => this;
    public bool IsCompleted => Time.ms >= end;
    public void GetResult() { }

    public void OnCompleted(Action continuation)
    {
        long at = end;
        Time.OnFrame.Add(() =>
        {
            if (Time.ms < at) return false;
            continuation();
            return true;
        });
    }
}
