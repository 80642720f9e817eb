// Stand-in for spine-unity's SkeletonRagdoll2D (namespace Spine.Unity.Modules). A stand-in written from the game's calls in
// src/ (RendererGroundHandler: Apply, Remove, RootRigidbody), not a copy of the library. With no bones modelled, the ragdoll
// is one body: Apply makes a "RagdollRoot" child holding a Rigidbody2D (RootRigidbody, null until then), Remove destroys it.
// Depends on Rigidbody2D from stubs/UnityEngine/Physics2D.cs.
using UnityEngine;

namespace Spine.Unity.Modules
{
    public class SkeletonRagdoll2D : MonoBehaviour
    {
        GameObject ragdollRoot;

        public Rigidbody2D RootRigidbody { get; private set; }

        public void Apply()
        {
            if (ragdollRoot != null) return;
            ragdollRoot = new GameObject("RagdollRoot");
            ragdollRoot.transform.SetParent(transform, false);
            RootRigidbody = ragdollRoot.AddComponent<Rigidbody2D>();
        }

        public void Remove()
        {
            if (ragdollRoot != null) Destroy(ragdollRoot);
            ragdollRoot = null;
            RootRigidbody = null;
        }
    }
}
