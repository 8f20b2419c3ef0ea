/*
 * Instantiates the hero_born_frame effect through ReuseableObjectManager, passing the transform,
 * and moves it to that transform's world position.
 */
using UnityEngine;
using CalviNor;

public static class Extensions
{
    public static void SetGlowFrame(this Transform transform)
    {
        GameObject glowFrameObj = ReuseableObjectManager.Instantiate("Prefab/Effect/hero_born_frame", transform);
        glowFrameObj.transform.position = transform.position;
    }
}
