// Stand-in for UnityEngine.UI (Unity UI): InputField holds the text typed into it (set by the host or a test).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
