// Stand-in for xLua's LuaCallCSharp: marks types Lua calls; NLua reaches them by reflection.
namespace XLua
{
    public class LuaCallCSharpAttribute : System.Attribute
    {
        public GenFlag Flag { get; private set; }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            Flag = flag;
        }
    }
}
