/*
 * Runs short frame-by-frame tweens of color, alpha and local position as coroutines started on a
 * caller-supplied MonoBehaviour, which owns them and stops them if it is disabled or destroyed.
 * Each fade shares one driver that feeds a 0-to-1 progress value to a setter delegate, then forces
 * the end value and invokes the optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
 
public static class Extensions
{
    public static void FadeColor(this SpriteRenderer spriteRenderer, MonoBehaviour mono, float duration, Color startColor, Color endColor)
    {
        mono.StartCoroutine(Enumerator(duration,
        delegate (float value)
        {
            spriteRenderer.color = Color.Lerp(startColor, endColor, value);
        }, null));
    }

    public static void Move(this Transform t, MonoBehaviour mono, float duration, Vector3 start, Vector3 end, Action callback = null)
    {
        mono.StartCoroutine(MoveEnumerator(t, duration, start, end, callback));
    }

    public static void FadeAlpha(this SpriteRenderer spriteRenderer, MonoBehaviour mono, float duration, float start, float end, Action callback)
    {
        
        mono.StartCoroutine(Enumerator(duration,
        delegate (float value)
        {
            // Only alpha is interpolated; the rgb channels are re-read from the current color each
            // frame.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, Mathf.Lerp(start, end, value));
        }, callback));
    }

    public static void FadeAlpha(this Image image, MonoBehaviour mono, float duration, float start, float end, Action callback)
    {
        
        mono.StartCoroutine(Enumerator(duration,
        delegate (float value)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(start, end, value));
        }, callback));
    }

    /// <summary>
    /// Same timing as Enumerator but sets localPosition directly; the final assignment lands
    /// exactly on end because the loop usually stops short of 1.
    /// </summary>
    static IEnumerator MoveEnumerator(Transform t, float duration, Vector3 start, Vector3 end, Action callback = null)
    {
        for (float i = 0; i <= 1; i += Time.deltaTime / duration)
        {
            t.localPosition = Vector3.Lerp(start, end, i);
            yield return null;
        }
        t.localPosition = end;
        if (callback != null) { callback(); }
    }

    static IEnumerator Enumerator(float duration, Action<float> run, Action callback = null)
    {
        // Progress grows by deltaTime/duration per frame: a duration of 0.5 at 60 fps steps about
        // 0.033, so the loop takes roughly 30 frames.
        for (float i = 0; i <= 1; i += Time.deltaTime / duration)
        {
            run(i);
            yield return null;
        }
        run(1);
        if (callback != null) { callback(); }
    }
   
   
}
