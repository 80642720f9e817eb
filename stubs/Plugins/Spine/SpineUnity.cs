// Stand-in for spine-unity (namespace Spine.Unity): SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonAnimator,
// BoneFollower and the SkeletonExtensions colour helpers. A stand-in written from the game's calls in src/, not a copy of the
// library. State only: nothing is drawn. SkeletonAnimation drives its AnimationState's track timing from its Update.
// The interfaces ISkeletonComponent, ISkeletonAnimation and IAnimationStateComponent are the ones src declares.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>A skeleton's data (an asset); every animation lasts DefaultDuration.</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        public const float DefaultDuration = 1f;
    }

    /// <summary>Shows a skeleton (here: holds it). The MeshRenderer it draws with in Unity is the one its callers test for visibility.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton skeletonInstance;

        public Skeleton skeleton => skeletonInstance ??= new Skeleton();
        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton => skeleton;

        /// <summary>Unity builds the mesh here; nothing is drawn here.</summary>
        public virtual void LateUpdate() { }
    }

    /// <summary>A skeleton animated by its own AnimationState, advanced by Time.deltaTime in Update while enabled.</summary>
    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        AnimationState stateInstance;

        public AnimationState state => stateInstance ??= new AnimationState();
        public AnimationState AnimationState => state;

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public virtual void Update() => Update(Time.deltaTime);

        /// <summary>Advances the tracks by deltaTime seconds (their callbacks fire here), then raises the bone-update events.</summary>
        public void Update(float deltaTime)
        {
            state.Update(deltaTime);
            UpdateLocal?.Invoke(this);
            UpdateWorld?.Invoke(this);
            UpdateComplete?.Invoke(this);
        }
    }

    /// <summary>A skeleton posed by the Animator (Mecanim) beside it, whose state is the animation state; the game subclasses it.</summary>
    [RequireComponent(typeof(Animator))]
    public class SkeletonAnimator : SkeletonRenderer, ISkeletonAnimation
    {
        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        /// <summary>Unity applies the Animator's clips to the bones here; with no bones that leaves the bone-update events.</summary>
        public virtual void Update()
        {
            UpdateLocal?.Invoke(this);
            UpdateWorld?.Invoke(this);
            UpdateComplete?.Invoke(this);
        }
    }

    /// <summary>Makes its transform follow a skeleton bone; the game turns the rotation following off and on.</summary>
    public class BoneFollower : MonoBehaviour
    {
        public bool followBoneRotation = true;
    }

    public static class SkeletonExtensions
    {
        public static Color GetColor(this Skeleton skeleton) => skeleton.color;
        public static void SetColor(this Skeleton skeleton, Color color) => skeleton.color = color;
    }
}
