// Stand-in for EasyTouch (HedgehogTeam.EasyTouch): the types the game's Finger class derives from and uses.
namespace HedgehogTeam.EasyTouch
{
    public class BaseFinger
    {
    }

    public class EasyTouch
    {
        public enum GestureType { None }
        public enum SwipeDirection { None }
    }
}
