// Stand-in for UnityEngine.WWW: the game names the type in its xLua configuration only.
namespace UnityEngine
{
    public class WWW
    {
    }
}
