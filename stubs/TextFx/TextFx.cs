// Stand-in for TextFx: the UGUI text effect and its animation manager; it remembers what it played.
using UnityEngine;

namespace TextFx
{
    public class TextFxAnimationManager
    {
        public int playedAnimation = -1;
        public void PlayAnimation(float delay, int animationIndex) => playedAnimation = animationIndex;
    }

    public class TextFxUGUI : MonoBehaviour
    {
        [System.NonSerialized] public TextFxAnimationManager AnimationManager = new TextFxAnimationManager();
    }
}
