using Spine.Unity;

namespace Platformer.Player
{
    /// <summary>
    /// The mount of the player's weapon: it follows the hand bone of the dog's skeleton, and the weapon prefab is put
    /// under it. While the player aims, PlayerAttackSystem turns off followBoneRotation and turns the mount itself to
    /// the aim angle; when the attack stops the mount takes the bone's rotation again.
    /// </summary>
    public class BoneFollowerUpdatable : BoneFollower
    {
    }
}
