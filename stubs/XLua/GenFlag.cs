// Stand-in for xLua's GenFlag: how xLua's code generator treats a type (No: reached by reflection).
namespace XLua
{
    public enum GenFlag
    {
        No = 0,
    }
}
