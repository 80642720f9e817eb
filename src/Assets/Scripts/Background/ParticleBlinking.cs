/*
 * Plays mainParticle each time the inherited random timer fires. IsActive always returns true, so
 * it never waits on visibility.
 */
using UnityEngine;

namespace Platformer.Background
{
    public class ParticleBlinking : BlinkingCore
    {

        #region Fields
        public ParticleSystem mainParticle;
        #endregion


        #region HERO
        #endregion
        #region Logic

        protected override void BlinkingContent()
        {
            mainParticle.Play();
        }

        protected override bool IsActive()
        {
            return true;
        }
        #endregion
    }

}
