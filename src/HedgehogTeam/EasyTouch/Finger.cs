/*
 * Adds per-finger tracking state to BaseFinger: a start time, the previous position, a tap count,
 * the touch phase, the gesture and the previous swipe direction.
 */
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{	
	/// <summary>
	/// Finger.
	/// </summary>
    public class Finger : BaseFinger
    {
        public float startTimeAction;
        public Vector2 oldPosition;
        public int tapCount;
        public TouchPhase phase;
        public EasyTouch.GestureType gesture;
        public EasyTouch.SwipeDirection oldSwipeType;
    }
}
