// Stand-in for Unity's UI (UnityEngine.UI): graphics with their colour and alpha (a cross-fade
// sets its end value at once), Image, Text, Button, InputField and ScrollRect. State only.
namespace UnityEngine
{
    public class CanvasRenderer
    {
        readonly UI.Graphic mGraphic;
        internal CanvasRenderer(UI.Graphic graphic) { mGraphic = graphic; }
        public void SetAlpha(float alpha) { mGraphic.mAlpha = alpha; }
        public float GetAlpha() { return mGraphic.mAlpha; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        internal float mAlpha = 1f;
        public Color color = Color.white;
        public CanvasRenderer canvasRenderer { get { return new CanvasRenderer(this); } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { mAlpha = alpha; }
        public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            color = useAlpha ? target : new Color(target.r, target.g, target.b, color.a);
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : Behaviour
    {
        /// <summary>
        /// This gives the Image on the same object. Unity gives the button's target graphic as an
        /// Image.
        /// </summary>
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public class ScrollRect : Behaviour { }
}

namespace UnityEngine.Networking { /// <summary>Present so the scripts' using line compiles.</summary>
    public class UnityWebRequest { } }
namespace UnityEngine.Playables { /// <summary>Present so the scripts' using line compiles.</summary>
    public class PlayableDirector { } }
