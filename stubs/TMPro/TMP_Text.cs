// Stand-in for TextMeshPro's text component (TMPro.TMP_Text): it keeps its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
