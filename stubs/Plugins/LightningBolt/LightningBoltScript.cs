// Stand-in for the game's customised copy of the Lightning Bolt asset (DigitalRuby), in namespace Platformer beside src's
// LightningBoltAnimationMode. A stand-in written from the game's calls in src/ (Activate(bool), Deactivate()), not a copy of
// the asset. A visual effect: nothing is drawn; it keeps whether it is on. The flag's meaning, read from the callers: true at
// one-off strikes (attacks), false for bolts that stay on until Deactivate; it is kept, and the bolt stays on until Deactivate.
using UnityEngine;

namespace Platformer
{
    public class LightningBoltScript : MonoBehaviour
    {
        public bool IsActive { get; private set; }
        /// <summary>The flag of the last Activate: true for a one-off strike.</summary>
        public bool IsSingleStrike { get; private set; }

        public void Activate(bool singleStrike)
        {
            IsActive = true;
            IsSingleStrike = singleStrike;
        }

        public void Deactivate() => IsActive = false;
    }
}
