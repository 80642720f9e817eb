/*
 * Shows the attention label by turning its sprite white, and hides it one second later by making
 * the sprite clear.
 */
namespace Platformer.Enemy
{
    using UnityEngine;

    public partial class AngerZoneController
    {
        public void ActivateAttention()
        {
            if (this.attentionLabelSpriteRenderer)
            {
                this.attentionLabelSpriteRenderer.color = Color.white;
                // Cancelling first means repeated activations restart the one-second timer instead
                // of stacking calls.
                base.CancelInvoke("ResetAttention");
                base.Invoke("ResetAttention", 1f);
            }
        }

        public void ResetAttention()
        {
            if (this.attentionLabelSpriteRenderer)
            {
                base.CancelInvoke("ResetAttention");
                this.attentionLabelSpriteRenderer.color = Color.clear;
            }
        }
    }
}
