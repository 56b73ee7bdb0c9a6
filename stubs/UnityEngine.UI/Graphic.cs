// Stand-in for UnityEngine.UI (Unity UI): graphics hold their state (colour, text, sprite); nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    /// <summary>Text outline effect; only its colour is kept.</summary>
    public class Outline : MonoBehaviour
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }

    /// <summary>Lets a canvas receive pointer input while enabled.</summary>
    public class GraphicRaycaster : MonoBehaviour
    {
    }

    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        /// <summary>0 = bottom, 1 = top of the content.</summary>
        public float verticalNormalizedPosition { get { return m_VerticalNormalizedPosition; } set { m_VerticalNormalizedPosition = value; } }
    }
}
