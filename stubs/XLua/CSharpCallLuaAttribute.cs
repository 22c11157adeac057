// Stand-in for xLua's CSharpCallLua: marks delegate and interface types that C# calls Lua through.
namespace XLua
{
    public class CSharpCallLuaAttribute : System.Attribute
    {
    }
}
