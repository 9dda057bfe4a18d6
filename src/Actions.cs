using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared animation coroutines, run with StartCoroutine. They work like Notification's private
/// pair but set no busy flag.
/// </summary>
public static class Actions {

    /// <summary>
    /// Lerps only alpha to aValue over duration seconds of real time, so it runs while the game is
    /// paused.
    /// </summary>
    public static IEnumerator _FadeTo(Image image, float aValue, float duration) {
        float alpha = image.color.a;
        for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / duration) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(alpha, aValue, t));
            yield return null;
        }
    }

    /// <summary>
    /// Scales to scale over duration seconds of game time; Vector3.Lerp clamps, so it ends exactly
    /// at scale.
    /// </summary>
    public static IEnumerator _ZoomTo(GameObject gameObject, Vector3 scale, float duration) {
        Vector3 startScale = gameObject.transform.localScale;
        for (float t = 0f; t < 1f; ) {
            t += Time.deltaTime / duration;
            gameObject.transform.localScale = Vector3.Lerp(startScale, scale, t);
            yield return null;
        }
    }
}
