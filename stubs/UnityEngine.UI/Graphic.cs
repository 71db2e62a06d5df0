// Stands in for UnityEngine.UI.Graphic, Text and Image (what they show is kept, not drawn).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1f;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
        // Sprites here are blank and have no pixel size, so the rect keeps its size.
        public void SetNativeSize() { }
    }
}
