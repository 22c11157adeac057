// Stand-in for DOTween's LoopType: Restart starts each loop from the start value, Yoyo goes back and forth.
namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo,
    }
}
