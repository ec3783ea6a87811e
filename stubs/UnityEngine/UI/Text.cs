// Stand-in for UnityEngine.UI's legacy Text (string and font as state, nothing rendered): written from the callers in src/.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font { get; set; }
    }
}
