// Stand-in for Unity UI (UnityEngine.UI.Image, HorizontalLayoutGroup): the image keeps its colour,
// sprite and enabled flag; the layout group lays nothing out.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class HorizontalLayoutGroup : Behaviour { }
}
