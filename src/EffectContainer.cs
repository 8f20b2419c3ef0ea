using UnityEngine;
using Spine.Unity;

/// <summary>
/// Held the location for effect.
/// </summary>
public class EffectContainer : MonoBehaviour
{
    [SerializeField]
    private BoneFollower container;

    /// <summary>
    /// Initialize is needed after changing boneName so the follower attaches to the new bone.
    /// </summary>
    public void SetContainer(string containerName)
    {
        container.boneName = containerName;
        container.Initialize();
    }
}
