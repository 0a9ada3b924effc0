// Stand-in for Unity's engine core: UnityEngine.UI components. Nothing is laid out or drawn: they
// keep what the game sets.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of Image (and of TMPro's TMP_Text).</summary>
    public class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>The material set, or null for the default one.</summary>
        public virtual Material material { get; set; }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        private Sprite _overrideSprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>The override if one is set, else sprite.</summary>
        public Sprite overrideSprite
        {
            get => _overrideSprite != null ? _overrideSprite : sprite;
            set => _overrideSprite = value;
        }

        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (overrideSprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = overrideSprite.bounds.size * overrideSprite.pixelsPerUnit;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
    }

    /// <summary>Scrolls horizontally: a drag moves the position by the pointer's travel over the
    /// scrollable width (the content's less the view's), clamped to 0..1, and sets velocity to the
    /// step's speed in pixels per second; there is no inertia after release.</summary>
    public class ScrollRect : UIBehaviour, IDragHandler
    {
        private float _horizontalNormalizedPosition;

        public RectTransform content { get; set; }
        public Vector2 velocity { get; set; }
        public UnityEvent<Vector2> onValueChanged { get; set; } = new UnityEvent<Vector2>();

        /// <summary>Each change, by a drag or by code, raises onValueChanged with the position.</summary>
        public float horizontalNormalizedPosition
        {
            get => _horizontalNormalizedPosition;
            set
            {
                if (value != _horizontalNormalizedPosition)
                {
                    _horizontalNormalizedPosition = value;
                    onValueChanged.Invoke(new Vector2(value, 0f));
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            float scrollable = content.sizeDelta.x - ((RectTransform)transform).sizeDelta.x;
            horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - eventData.delta.x / scrollable);
            velocity = new Vector2(eventData.delta.x / Time.deltaTime, 0f);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
    }

    public class HorizontalLayoutGroup : UIBehaviour
    {
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }
}
