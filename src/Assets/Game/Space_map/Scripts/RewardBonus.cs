/*
 * Component with no members or behavior of its own.
 */
using UnityEngine;

namespace SpaceMap
{
    public class RewardBonus : MonoBehaviour
    {
    }
}
