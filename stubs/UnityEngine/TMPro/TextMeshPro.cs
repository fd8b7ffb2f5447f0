// Stand-in for Unity (TextMesh Pro): TMPro.TextMeshPro (TMP text in the 3D world).
namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
    }
}
