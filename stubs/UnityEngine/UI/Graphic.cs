// Stand-in for Unity's UnityEngine.UI.Graphic, MaskableGraphic, Image and Text (the engine is not available here):
// they keep colour, sprite and text for the code that reads them; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultGraphicMaterial ?? (s_DefaultGraphicMaterial = new Material(null) { name = "Default UI Material" }); }
        }

        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }

        // Kept only: there are no sprite pixels to test the pointer against.
        public float alphaHitTestMinimumThreshold { get; set; }

        // The sprite's pixel size at the canvas's 100 reference pixels per unit.
        public void SetNativeSize()
        {
            if (sprite != null && sprite.pixelsPerUnit > 0f)
            {
                float scale = 100f / sprite.pixelsPerUnit;
                rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
            }
        }
    }

    public class Text : MaskableGraphic, ILayoutSource
    {
        private string m_Text = "";

        public int fontSize { get; set; } = 14;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        float ILayoutSource.MinSize(int axis)
        {
            return 0f;
        }

        float ILayoutSource.PreferredSize(int axis)
        {
            return TextLayout.Preferred(m_Text, fontSize, rectTransform, axis);
        }

        int ILayoutSource.Priority
        {
            get { return 0; }
        }
    }
}
