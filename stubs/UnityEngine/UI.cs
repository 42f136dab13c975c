// Stand-in for UnityEngine.UI.Text (Unity's UI package is not available here): a component that
// holds the text it shows; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text { get; set; } = string.Empty;

        internal override void CopyEngineState(Component clone)
        {
            ((Text)clone).text = text;
        }
    }
}
