public enum AnchorPosition
{
    bottom,
    bottomLeft,
    bottomRight,
    center,
    left,
    right,
    top,
    topLeft,
    topRight
}

// The unit of a ResponsiveUIRect field.
public enum ResponsiveUnit
{
    Pixels,
    Cm,
    Percent
}
