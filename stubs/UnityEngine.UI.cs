// Stand-in for Unity's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): only what the game calls.
using System;
using DG.Tweening;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer = new CanvasRenderer();

        // Fades the rendered tint, not color, linearly over the duration; zero sets it at once.
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color start = canvasRenderer.GetColor();
            if (duration <= 0f)
                canvasRenderer.SetColor(targetColor);
            else
                new Tweener(this, duration, t => canvasRenderer.SetColor(Color.Lerp(start, targetColor, t))).SetEase(Ease.Linear);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action _calls;

        public void AddListener(Action call) { _calls += call; }
        public void Invoke() { _calls?.Invoke(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
