// Stands in for the Unity engine's UI: the members that the game's scripts call.
using System;

namespace UnityEngine.UI;

public class Image : Behaviour
{
    private float fill = 1;

    public Color color = Color.white;

    /// <summary>Shows no more than full and no less than empty.</summary>
    public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0, 1); }
}

public class Text : Behaviour { }
