// Stands in for UnityEngine.UI's Graphic, Text and Image (values kept, nothing drawn).
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic { }
}
