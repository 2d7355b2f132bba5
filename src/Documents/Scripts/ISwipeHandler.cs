public interface ISwipeHandler
{
    void OnSwipe( SwipeType _type );       
}
