/*
 * Registers this component as the scene's PopupContainer instance on Awake.
 */
using UnityEngine;

public class PopupContainer : SceneInstance<PopupContainer>
{
    private void Awake()
    {
        instance = this;
    }
}
