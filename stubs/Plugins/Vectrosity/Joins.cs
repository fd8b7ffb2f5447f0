// Stand-in for Vectrosity (line drawing): how segments are joined.
namespace Vectrosity
{
    public enum Joins
    {
        Fill
    }
}
