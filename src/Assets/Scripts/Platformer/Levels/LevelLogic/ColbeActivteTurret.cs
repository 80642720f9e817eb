/*
 * A destroyable flask that unlocks the turret entrance. Its death shows the destroyed sprite and
 * smoke and tells EntranceToTurret that one flask is gone. EnableAimTarget highlights the flask
 * only while it is still alive.
 */
namespace Platformer.LevelLogic
{
    using UnityEngine;

    [RequireComponent(typeof(StatsSystem))]
    public class ColbeActivteTurret : MonoBehaviour
    {
        [SerializeField]
        ParticleSystem aimTarget;
        [SerializeField]
        ParticleSystem destroySmoke;
        [SerializeField]
        Sprite destroySprite;
        [SerializeField]
        SpriteRenderer colbeRenderer;
        [SerializeField]
        EntranceToTurret turretControl;

        StatsSystem statsSystem;

        void Start()
        {
            // StatsSystem is guaranteed by RequireComponent. It is read in Start, so
            // EnableAimTarget relies on Start having run.
            statsSystem = GetComponent<StatsSystem>();
            statsSystem.OnDied += this.StatsSystem_OnDied;
        }

        void StatsSystem_OnDied(StatsSystem obj)
        {
            colbeRenderer.sprite = destroySprite;
            destroySmoke.Play();
            // Passes its own transform so the entrance can shake the camera at this flask's
            // position.
            turretControl.DestroyOneColbe(transform);
        }

        public void EnableAimTarget()
        {
            if (!statsSystem.IsDied)
            {
                aimTarget.Play();
            }
        }

    }
}
