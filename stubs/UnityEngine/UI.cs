// A stand-in for the Unity engine's UI, so the project's code can run outside it: only the
// members that src/ and the host call.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; }
        public Sprite sprite { get; set; }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
