/*
 * Holds a list of sprites assigned in the scene and has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Platformer.LevelLogic
{
    public class ParamsOnScene : MonoBehaviour
    {
        public List<Sprite> sprites;
    }
}
