/*
 * Inspector attribute that tags a field with a colour category, a palette colour and line and
 * spacing sizes.
 */
using UnityEngine;

public class ColorBackground : PropertyAttribute
{
    public enum MaterialColor
    {
        None,
        RED,
        PINK,
        PURPLE,
        DEEP_PURPLE,
        INDIGO,
        BLUE,
        LIGHT_BLUE,
        CYAN,
        TEAL,
        GREEN,
        LIGHT_GREEN,
        LIME,
        YELLOW,
        AMBER,
        ORANGE,
        DEEP_ORANGE,
        BROWN,
        GREY,
        BLUE_GREY
    };

    public enum ColorType
    {
        None,
        DebugOnly,
        ModelDependent,
        GUI,
        Pridelor
    };

    public ColorType type;
    public MaterialColor materialColor;

    public Color lineColor = Color.red;
    public float spaceHeight;
    public float lineHeight, lineWidth;

    /// <summary>
    /// Only type is set here. The other fields keep their defaults unless named arguments set them
    /// where the attribute is applied.
    /// </summary>
    public ColorBackground(ColorType _type)
    {
        type = _type;
    }
}
