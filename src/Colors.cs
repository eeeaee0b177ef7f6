/*
 * Maps the Names enum to opaque Unity colors, with alpha 1 for each. White falls to the default
 * branch, as does any value not listed (such as an out-of-range cast integer), and gives white.
 * Orange is full red with half green.
 */
using UnityEngine;

public static class Colors
{
    public enum Names
    {
        White,
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Purple
    }

    public static Color GetColorFromEnum(Names colorName)
    {
        switch (colorName)
        {
            case Names.Red: return new Color(1f, 0f, 0f, 1f);
            case Names.Orange: return new Color(1f, 0.5f, 0f, 1f);
            case Names.Yellow: return new Color(1f, 0.92f, 0.016f, 1f);
            case Names.Green: return new Color(0f, 1f, 0f, 1f);
            case Names.Blue: return new Color(0f, 0f, 1f, 1f);
            case Names.Purple: return new Color(0.5f, 0f, 1f, 1f);
            default: return new Color(1f, 1f, 1f, 1f);
        }
    }
}
