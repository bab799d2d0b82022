/*
 * Holds the idle state of one character: its variant controls, filled on demand, the index of the
 * shown variant, and a disposable group holding the pending switch timer so that the timer can be
 * cancelled.
 */
using UniRx;

namespace TelvaBex.PandaInu
{
    public class IdleAnimationData
    {
        public AnimationControl[] animationControls;
        private CompositeDisposable changeAnimationDisposable = new CompositeDisposable();
        private int animationNumber;
        public CompositeDisposable ChangeAnimationDisposable
        {
            get => changeAnimationDisposable;
        }
        public int AnimationNumber
        {
            get => animationNumber;
            set => animationNumber = value;
        }
    }
}
