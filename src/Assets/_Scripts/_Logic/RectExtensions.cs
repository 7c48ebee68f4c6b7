using UnityEngine;

public static class RectExtensions
{
    /// <summary>
    /// Returns the rectangle with its position and size multiplied by the factor (e.g. from UI units to pixels).
    /// </summary>
    public static Rect Scale(this Rect rect, float factor)
    {
        return new Rect(rect.x * factor, rect.y * factor, rect.width * factor, rect.height * factor);
    }
}
