// Stand-in for UnityEngine.UI (Unity's UI components). Filled out with the engine stand-in.
namespace UnityEngine.UI
{
    public class Text
    {
        public string text;
    }
}
