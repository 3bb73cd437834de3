// Stand-in for the Unity engine's UI API (UnityEngine.UI components, CanvasGroup, RectTransformUtility), written for this project.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        // Screen space is the canvas' own space here: the rect sits at the transform's world position, scaled.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 s = rect.lossyScale, p = rect.position; Vector2 size = rect.sizeDelta, pivot = rect.pivot_;
            return new Rect(p.x - pivot.x * size.x * s.x, p.y - pivot.y * size.y * s.y, size.x * s.x, size.y * s.y).Contains(screenPoint);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        float fill = 1f;
        // A placeholder sprite has no pixels to measure, so the size stays as it is.
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        Graphic _targetGraphic;
        // The graphic it tints: the Image on its own object, as Unity sets it when the selectable is added there.
        public Graphic targetGraphic { get => _targetGraphic ?? (_targetGraphic = GetComponent<Image>()); set => _targetGraphic = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get => on;
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        string value = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        Graphic _placeholder;
        // The field's placeholder text, its child "Placeholder" as Unity's InputField has it.
        public Graphic placeholder { get => _placeholder ?? (_placeholder = transform.Find("Placeholder").GetComponent<Text>()); set => _placeholder = value; }
        public string text
        {
            get => value;
            set { var v = value ?? ""; if (this.value == v) return; this.value = v; textComponent.text = v; onValueChanged.Invoke(v); }
        }
        Text _textComponent;
        // The text that shows what the field holds: its child "Text", as Unity's InputField has it.
        public Text textComponent { get => _textComponent ?? (_textComponent = transform.Find("Text").GetComponent<Text>()); set => _textComponent = value; }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        float v;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value
        {
            get => v;
            set { var c = Mathf.Clamp01(value); if (v == c) return; v = c; onValueChanged.Invoke(c); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public int constraintCount { get; set; } = 2;
    }
}
