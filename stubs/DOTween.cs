// Stand-in for DOTween (DG.Tweening): local move and rotate tweens, run over engine time frame by frame.
using System;
using UnityEngine;

namespace DG.Tweening;

public enum RotateMode { FastBeyond360 }

public static class ShortcutExtensions
{
    public static void DOLocalMoveY(this Transform t, float endY, float duration)
    {
        float startY = t.localPosition.y;
        Run(duration, k => t.localPosition.y = startY * (1 - k) + endY * k);
    }

    public static void DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode)
    {
        var start = t.localEulerAngles;
        Run(duration, k => t.localEulerAngles = start * (1 - k) + end * k);
    }

    // Applies the share k (0 to 1) of the way each frame; a zero duration at once.
    private static void Run(float duration, Action<float> apply)
    {
        long begin = Time.ms;
        if (duration <= 0) apply(1);
        else Time.OnFrame.Add(() =>
        {
            float k = Math.Min(1, (Time.ms - begin) / (duration * 1000));
            apply(k);
            return k >= 1;
        });
    }
}
