// Stand-in for xLua's ReflectionUse: marks types Lua reaches by reflection.
namespace XLua
{
    public class ReflectionUseAttribute : System.Attribute
    {
    }
}
