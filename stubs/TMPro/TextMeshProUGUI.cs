// Stand-in for TMPro (TextMesh Pro): a UI text that holds its string; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        [SerializeField] private string m_text = string.Empty;

        public string text { get { return m_text; } set { m_text = value ?? string.Empty; } }
    }
}
