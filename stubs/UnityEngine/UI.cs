// Stand-in for Unity: the UI components (UnityEngine.UI and Canvas), drawing nothing (plain C#, not the real engine).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>The root of a UI; only its camera is kept.</summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        Camera _worldCamera;

        public Camera worldCamera
        {
            get => _worldCamera;
            set => _worldCamera = value;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Something drawn in the UI: a colour (white by default).</summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        Color _color = Color.white;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        Sprite _sprite;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        string _text = string.Empty;

        /// <summary>Never null (null is stored as "").</summary>
        public virtual string text
        {
            get => _text;
            set => _text = value ?? string.Empty;
        }
    }

    /// <summary>A UI control that can be made non-interactable.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        bool _interactable = true;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public virtual bool IsInteractable() => _interactable;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => _onClick;

        /// <summary>A click (the console player calls it): onClick fires if the button is active, enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || !IsInteractable())
            {
                return;
            }
            _onClick.Invoke();
        }
    }

    /// <summary>A value between minValue and maxValue; a change fires onValueChanged.</summary>
    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float _minValue;

        [SerializeField]
        float _maxValue = 1f;

        [SerializeField]
        float _value;

        [SerializeField]
        SliderEvent _onValueChanged = new SliderEvent();

        public float value
        {
            get => _value;
            set
            {
                float clamped = Mathf.Clamp(value, _minValue, _maxValue);
                if (_value == clamped)
                {
                    return;
                }
                _value = clamped;
                _onValueChanged.Invoke(clamped);
            }
        }

        public SliderEvent onValueChanged => _onValueChanged;
    }

    /// <summary>An on/off switch (on by default); a change fires onValueChanged.</summary>
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        bool _isOn = true;

        [SerializeField]
        ToggleEvent _onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                _onValueChanged.Invoke(value);
            }
        }

        public ToggleEvent onValueChanged => _onValueChanged;
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField]
        Color _effectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get => _effectColor;
            set => _effectColor = value;
        }
    }

    public class Outline : Shadow
    {
    }

    /// <summary>Layout sizes (-1: not set).</summary>
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        float _minWidth = -1f;

        [SerializeField]
        float _preferredWidth = -1f;

        [SerializeField]
        float _preferredHeight = -1f;

        public float minWidth
        {
            get => _minWidth;
            set => _minWidth = value;
        }

        public float preferredWidth
        {
            get => _preferredWidth;
            set => _preferredWidth = value;
        }

        public float preferredHeight
        {
            get => _preferredHeight;
            set => _preferredHeight = value;
        }
    }

    /// <summary>The UI's reference resolution (800 x 600 by default).</summary>
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        Vector2 _referenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution => _referenceResolution;
    }
}
