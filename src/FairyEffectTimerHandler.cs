/*
 * Holds the scene's set of FairyTimer objects and the containers for gesture and store bars, and
 * hands out the next inactive timer after activating it and fading it in.
 */
using UnityEngine;

public class FairyEffectTimerHandler : SceneInstance<FairyEffectTimerHandler>
{
    [SerializeField]
    protected FairyTimer[] fairyEffectTimers;

    [SerializeField]
    protected Transform gestureBarContainer;

    [SerializeField]
    protected Transform storeBarContainer;

    void Awake()
    {
        SceneInstance<FairyEffectTimerHandler>.instance = this;
    }

    private static SpriteReference sprites;

    /// <summary>
    /// Loaded once on first access and cached in a static field.
    /// </summary>
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/MiniInfoImages");
            }
            return sprites;
        }
    }

    /// <summary>
    /// Picks the first inactive timer; when every timer is already active, index stays 0 and the
    /// first timer is activated and returned again.
    /// </summary>
    public FairyTimer GetTimerById(int id)
    {
        int index = 0;
        for (int i = 0; i < fairyEffectTimers.Length; i++)
        {
            if (!fairyEffectTimers[i].gameObject.activeSelf)
            {
                index = i;
                break;
            }
        }

        fairyEffectTimers[index].gameObject.SetActive(true);
        fairyEffectTimers[index].FadeIn();

        return fairyEffectTimers[index];
    }

    public Transform GestureBarContainer
    {
        get { return gestureBarContainer; }
    }

    public Transform StoreBarContainer
    {
        get { return storeBarContainer; }
    }
}
