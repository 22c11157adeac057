// Stand-in for xLua's BlackList: marks the list of members xLua must not wrap.
namespace XLua
{
    public class BlackListAttribute : System.Attribute
    {
    }
}
