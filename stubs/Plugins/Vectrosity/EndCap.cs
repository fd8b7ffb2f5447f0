// Stand-in for Vectrosity (line drawing): how an end cap texture is placed.
namespace Vectrosity
{
    public enum EndCap
    {
        Mirror
    }
}
