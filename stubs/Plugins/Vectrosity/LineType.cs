// Stand-in for Vectrosity (line drawing): the kinds of line.
namespace Vectrosity
{
    public enum LineType
    {
        Continuous
    }
}
