using UnityEngine;

public static class ColorExtensions {

    /// <summary>
    /// The same colour with alpha given as 0-255 (220 is about 0.86).
    /// </summary>
    public static Color Alpha(this Color color, float value) {
        return new Color(color.r, color.g, color.b, value / 255f);
    }
}
