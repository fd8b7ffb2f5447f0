// Stand-in for Unity (TextMesh Pro): TMPro.TextMeshProUGUI (TMP text on a UI canvas).
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
