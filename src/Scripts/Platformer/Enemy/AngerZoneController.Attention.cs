namespace Platformer.Enemy
{
    using UnityEngine;

    // The other half of AngerZoneController: the attention label ("!") shown for a second when the player comes in
    // (also by the zone's owner when autoShowLabel is off), and hidden again.
    public partial class AngerZoneController
    {
        public void ActivateAttention()
        {
            if (this.attentionLabelSpriteRenderer)
            {
                this.attentionLabelSpriteRenderer.color = Color.white;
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
