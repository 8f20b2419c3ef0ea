/*
 * Places heroes, enemies and the boss in the scene and dresses the stage. Static methods turn a
 * hero id into a fixed position and a side, with id 0 and odd ids on the left and even ids on the
 * right, while GetHeroContainer picks the matching parent transform. SetStage swaps the
 * background, ground and stair sprites for a stage index and preloads upcoming hero prefabs;
 * PreLoadForWholeGameUse fills a static list with shared prefabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : SceneInstance<GameController>
{
    /// <summary>
    /// Scale applied to the id 0, enemy and boss positions; LeftHeroPosition slots are returned
    /// unscaled.
    /// </summary>
    public const float SizeOffset = 0.7812f;
    /// <summary>
    /// Ten slots in rows of two, rising in y, each shared by two consecutive hero ids.
    /// </summary>
    private static readonly Vector3[] LeftHeroPosition = new Vector3[] {
        new Vector3(0.65f, -3.55f, -15f),
        new Vector3(-0.37f, -3.55f, -15f),
        new Vector3(-0.37f, -2.47f, -15f),
        new Vector3(0.65f, -2.47f, -15f),
        new Vector3(-0.37f, -1.25f, -15f),
        new Vector3(0.65f, -1.25f, -15f),
        new Vector3(-0.37f, -0.2f, -15f),
		new Vector3(0.65f , -0.2f, -15f),
        new Vector3(-0.37f, 0.8f, -15f),
        new Vector3(0.65f , 0.8f, -15f),
    };
    public static readonly Vector3 MainHeroPositionL = new Vector3(-1.1f, -0.1f, -15f);
    public static readonly Vector3 MainHeroPositionR = new Vector3(0.81f , -0.1f, -15f);

    public static readonly Vector3 MainHeroLongDistanceStandPositionL = new Vector3(-1.53f, -0.52f, -15f);
    public static readonly Vector3 MainHeroLongDistanceStandPositionR = new Vector3(1.53f, -0.52f, -15f);

    public static readonly Vector3 EnemyPosition = new Vector3(0.1536f, -0.8f, -1f);
    public static readonly Vector3 BossPosition = new Vector3(0.1536f , -1.46f, -1f);
    public static readonly Vector3 PremiumHeroPositionR = new Vector3(1.6f, -3.21f, -15f);
    [SerializeField]
    private Transform leftContainer;
    [SerializeField]
    private Transform rightContainer;
    [SerializeField]
    private SpriteRenderer background;
    [SerializeField]
    private SpriteRenderer ground;
    [SerializeField]
    private SpriteRenderer[] baseStair;
    [SerializeField]
    private SpriteRenderer[] upStair;

    private const string bgKey = "bg_";
    private const string groundKey = "bg_ground_";
    private const string baseStairKey = "bg_stair_b_";
    private const string upStairKey = "bg_stair_a_";

    public static List<GameObject> GameObjectPool = new List<GameObject>();

    public static List<string> PreLoadList = new List<string>()
    {
        "Prefab/Effect/Die_Effect",
        "Prefab/Effect/DamageEffectObject",
        "Prefab/Effect/WeakPointFocus",
        "Prefab/Enemies/E13"
    };

    void Awake()
    {
        SceneInstance<GameController>.instance = this;
    }

    public static Vector3 GetHeroPosition(int id)
    {
        if (id == 0)
        {
            return MainHeroPositionL * SizeOffset;
        }
        else if (id == HeroData.NakoruruHeroId)
        {
            return PremiumHeroPositionR;
        }
        else
        {
            // Four ids fill one row, two per slot: id 5 gives row 1, side 0, index 2, and id 3
            // gives row 0, side 1, index 1. Ids 1 and 2 share slot 0, but IsLeft puts them in
            // different containers. Ids 1 to 20 map into the ten slots.
            int bottomIndex = (id - 1) / 4;
            int side = ((id - 1) % 4) / 2;

            int index = bottomIndex * 2 + side;

            Vector3 position = LeftHeroPosition[index];
            return position;
        }
    }

    public static Vector3 GetEnemyPosition()
    {
        return EnemyPosition * SizeOffset;
    }

    public static Vector3 GetBossPosition()
    {
        return BossPosition * SizeOffset;
    }

    public Transform GetHeroContainer(int id)
    {
        if (id == HeroData.NakoruruHeroId)
        {
            return rightContainer;
        }
        else if (IsLeft(id))
        {
            return leftContainer;
        }
        else
        {
            return rightContainer;
        }
    }

    public static bool IsLeft(int id)
    {
        if (id == 0)
        {
            return true;
        }
        return (id % 2 != 0);
    }

    private void RefreshStageImage(SpriteReference spriteDic, int level)
    {

        // Sprite names are a key plus the level: level 3 looks up bg_3, bg_ground_3, bg_stair_b_3
        // and bg_stair_a_3.
        background.sprite = spriteDic.GetSpriteByName(bgKey + level);
        ground.sprite = spriteDic.GetSpriteByName(groundKey + level);
        for (int i = 0; i < baseStair.Length; i++)
        {
            baseStair[i].sprite = spriteDic.GetSpriteByName(baseStairKey + level);
        }

        for (int i = 0; i < upStair.Length; i++)
        {
            upStair[i].sprite = spriteDic.GetSpriteByName(upStairKey + level);
        }
    }

    public void SetStage(int bgIndex)
    {
        GameObject spriteObject = Resources.Load<GameObject>("Prefab/BG/BG" + bgIndex);
        SpriteReference spriteDic = spriteObject.GetComponent<SpriteReference>();

        RefreshStageImage(spriteDic, bgIndex);
        // Runs after the new sprites are assigned, so the previous stage's sprites are no longer
        // referenced by these renderers.
        Resources.UnloadUnusedAssets();

        // Loads up to three hero prefabs after GameSave.HighestHero, capped at
        // GameSetting.MaxHeroCount: HighestHero 4 with a maximum of 6 loads heroes 5 and 6.
        int heroIndex = GameSave.HighestHero + 1;
        for (int i = heroIndex; i <= GameSetting.MaxHeroCount && i <= heroIndex + 2; i++)
        {
            Resources.Load("Prefab/Heroes/" + DataCenter.HeroDataDic[i].PrefabName);
        }
    }
    public static void PreLoadForWholeGameUse()
    {
        // Each call appends again, so a second call lists every prefab twice.
        for (int i = 0; i < PreLoadList.Count; i++)
        {
            GameObjectPool.Add(Resources.Load(PreLoadList[i]) as GameObject);
        }
    }
}
