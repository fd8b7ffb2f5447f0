// Stand-in for Unity (TextMesh Pro): TMPro.FontStyles.
namespace TMPro
{
    [System.Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
    }
}
