// Stands in for spine-unity (namespace Spine.Unity): the components that hold a placeholder skeleton
// (see Spine.cs) and advance its AnimationState in the frame loop (Update, by Time.deltaTime times
// timeScale). Nothing is drawn; a bone follower stays on the skeleton's origin.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        /// <summary>Drops the loaded atlas; the placeholder loads none.</summary>
        public void Clear() { }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets = new AtlasAsset[0];
        [NonSerialized] SkeletonData data;

        public SkeletonData GetSkeletonData(bool quiet) { return data ?? (data = new SkeletonData()); }

        /// <summary>Forgets the skeleton data, so the next request makes it afresh.</summary>
        public void Clear() { data = null; }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        [NonSerialized] protected Skeleton m_skeleton;

        public Skeleton skeleton { get { Initialize(false); return m_skeleton; } }
        public Skeleton Skeleton { get { return skeleton; } }

        /// <summary>
        /// Makes the skeleton (and state) unless this component has its own already: Instantiate
        /// copies fields as they are, and a copy must not share the original's skeleton.
        /// </summary>
        public virtual void Initialize(bool overwrite)
        {
            if (!overwrite && m_skeleton != null && m_skeleton.owner == (object)this) return;
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            m_skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false)) { owner = this };
            NewSkeleton();
        }

        internal virtual void NewSkeleton() { }

        public virtual void Awake() { Initialize(false); }

        /// <summary>Builds the mesh for the skeleton's pose; nothing is drawn here.</summary>
        public virtual void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1;
        [NonSerialized] AnimationState m_state;

        public AnimationState state { get { Initialize(false); return m_state; } }
        public AnimationState AnimationState { get { return state; } }

        internal override void NewSkeleton() { m_state = new AnimationState(m_skeleton.Data); }

        public virtual void Update() { state.Update(Time.deltaTime * timeScale); }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1;
        [NonSerialized] Skeleton m_skeleton;
        [NonSerialized] AnimationState m_state;

        public Skeleton Skeleton { get { Initialize(false); return m_skeleton; } }
        public SkeletonData SkeletonData { get { return Skeleton.Data; } }
        public AnimationState AnimationState { get { Initialize(false); return m_state; } }

        public void Initialize(bool overwrite)
        {
            if (!overwrite && m_skeleton != null && m_skeleton.owner == (object)this) return;
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            m_skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false)) { owner = this };
            m_state = new AnimationState(m_skeleton.Data);
        }

        protected virtual void Awake() { Initialize(false); }
        public virtual void Update() { AnimationState.Update(Time.deltaTime * timeScale); }
    }

    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer SkeletonRenderer;
        public string boneName;
        public bool followZPosition = true;
        public bool followBoneRotation = true;

        public void Initialize() { LateUpdate(); }

        /// <summary>Bones are art, so every bone sits at the skeleton's origin.</summary>
        public void LateUpdate()
        {
            if (SkeletonRenderer == null) return;
            Vector3 p = SkeletonRenderer.transform.position;
            if (!followZPosition) p.z = transform.position.z;
            transform.position = p;
        }
    }
}
