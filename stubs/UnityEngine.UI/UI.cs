// Stand-in for Unity's UI (UnityEngine.UI graphics, button, scroll view and layout groups, and
// UnityEngine.ICanvasRaycastFilter): data holders, nothing is laid out or drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    /// <summary>
    /// Holds no text, font or size, unlike Unity's Text.
    /// </summary>
    public class Text : Graphic
    {
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ScrollRect : UIBehaviour
    {
        public Vector2 velocity;

        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
    }

    public class VerticalLayoutGroup : UIBehaviour
    {
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual float minHeight { get; set; } = -1f;
    }
}
