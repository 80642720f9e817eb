/*
 * Subclass of Spine's BoneFollower that adds no members and only gives the type its own name.
 */
using Spine.Unity;

namespace Platformer.Player
{
    public class BoneFollowerUpdatable : BoneFollower
    {
    }
}
