// Stand-in for Unity's engine core: UnityEngine.UI components. Nothing is laid out or drawn: they
// keep what the game sets; a Button's onClick runs when it is clicked (EngineHost.Click).
using UnityEngine.Events;
using UnityEngine.EventSystems;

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

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>Runs onClick while interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && IsActive())
            {
                onClick.Invoke();
            }
        }
    }

    /// <summary>Keeps its position and velocity; setting the position raises onValueChanged.</summary>
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private float _position;

        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float horizontalNormalizedPosition
        {
            get => _position;
            set
            {
                if (_position != value)
                {
                    _position = value;
                    onValueChanged.Invoke(new Vector2(value, 0f));
                }
            }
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
