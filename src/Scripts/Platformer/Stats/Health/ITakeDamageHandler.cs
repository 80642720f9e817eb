namespace Platformer
{
    /// <summary>
    /// Extends IIsDied, so every damage receiver also reports death. TakeDamage may omit the attack
    /// effect.
    /// </summary>
    public interface ITakeDamageHandler : Platformer.Stats.IIsDied
    {
                         //it can be attached with IDamageSource, but no needs (just mind), cause now this interface is work with damage received
                         //Note: this is for hero, cause {LIVING} - and his only one
        float            TakeDamage        (float damageAmount, Platformer.Attack.IUniqueAttack attackEffectComponent = null);
        /// <summary>
        /// Takes damage as a percentage of maximum HP instead of a fixed amount.
        /// </summary>
        float            TakeDamagePercent (float damagePercentMaxHP);

        int              GetUniqueID();  //used for detect some entities can be damaged per attack counts
                                         //yep, this is only for attackobject

        bool             IsCanTakeMeleeDamage{ get; }
    }
}
