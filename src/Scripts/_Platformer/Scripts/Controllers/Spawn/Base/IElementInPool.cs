/*
 * A contract for pooled objects. Each one is activated at a spawn position, optionally as
 * aggressive, and can be deactivated. It is identified by a distinctive string and takes custom
 * parameters as an untyped object. Its alive state comes from INowAliveHandler.
 */
using Platformer;
using UnityEngine;

namespace Platformer
{
    public interface IElementInPool : INowAliveHandler
    {
        void                       Activate  (Vector3 spawnPosition, bool isAgression = false);
        void                       Deactivate();
        GameObject                 GetInstance();
        string                     GetDistinctive();
        void                       SetSpecificParams (object customObject);
    }
}//namespace
