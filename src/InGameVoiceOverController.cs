/*
 * Plays named voice-over clips in response to gameplay events. While the component is enabled it
 * subscribes to static events on ActionController, and it unsubscribes when disabled. Each handler
 * builds a clip name from the event data and from counters persisted in GameSave, then passes it
 * to the inherited PlayVoiceOverByName. The Skeletor and rainbow-artifact counters are incremented
 * after the name is chosen, so the first occurrence sees zero.
 */
using UnityEngine;

public class InGameVoiceOverController : VoiceOverController
{
    void OnEnable()
    {
        ActionController.OnHeroDead += OnHeroDead;
        ActionController.OnHeroRevived += OnHeroRevived;
        ActionController.OnActiveSkillUsed += OnActiveSkillUsed;
        ActionController.OnMonsterGeneratedMethodEnemy += OnMonsterGeneratedMethodEnemy;
        ActionController.OnMonsterBeKilledMethodEnemy += OnMonsterBeKilledMethodEnemy;
        ActionController.OnArtifactPurchased += OnArtifactPurchased;
    }

    void OnDisable()
    {
        // Mirrors OnEnable so the static events stop holding and calling this component once it is
        // disabled.
        ActionController.OnHeroDead -= OnHeroDead;
        ActionController.OnHeroRevived -= OnHeroRevived;
        ActionController.OnActiveSkillUsed -= OnActiveSkillUsed;
        ActionController.OnMonsterGeneratedMethodEnemy -= OnMonsterGeneratedMethodEnemy;
        ActionController.OnMonsterBeKilledMethodEnemy -= OnMonsterBeKilledMethodEnemy;
        ActionController.OnArtifactPurchased -= OnArtifactPurchased;
    }

    void OnHeroDead(int heroId)
    {
        PlayVoiceOverByName("MasterWounded");
    }

    void OnHeroRevived(int heroId)
    {
        PlayVoiceOverByName("MasterRecovered");
    }

    void OnActiveSkillUsed(int skillId)
    {
        // Skill 8 plays no line at all.
        if (skillId != 8) //skip robot
        {
            if (skillId == 0)
            {
                // Random.Range(0, 100) % 2 gives 0 or 1, so skill 0 picks between
                // "skillActivate1_0" and "skillActivate1_1".
                int rand = Random.Range(0, 100) % 2;
                PlayVoiceOverByName("skillActivate1_" + rand);
            }
            else
            {
                // Other clip names are one-based; for example, skillId 3 plays "skillActivate4".
                PlayVoiceOverByName("skillActivate" + (skillId + 1));
            }
        }
    }

    void OnMonsterGeneratedMethodEnemy(Enemy enemy)
    {
        if (enemy.IsSkeletor)
        {
            if (GameSave.SkeletorAppearCount == 0)
            {
                PlayVoiceOverByName("First Skeletor encounter");
            }
            else if (GameSave.SkeletorAppearCount <= 7)
            {
                // Counts 1 to 7 append the count to the name; for example, count 3 plays
                // "Subsequent Skeletor appearances3".
                PlayVoiceOverByName("Subsequent Skeletor appearances" + GameSave.SkeletorAppearCount);
            }
            else
            {
                // Random.Range(1, 100) yields 1 to 99, and % 8 maps that to 0 to 7. The check
                // below sends 0 to clip 1, so later appearances reuse clips 1 to 7.
                int rand = Random.Range(1, 100) % 8;
                if (rand < 1 || rand > 7)
                    PlayVoiceOverByName("Subsequent Skeletor appearances" + 1);
                else
                    PlayVoiceOverByName("Subsequent Skeletor appearances" + rand);
            }
            GameSave.SkeletorAppearCount++;
        }
    }

    void OnMonsterBeKilledMethodEnemy(Enemy enemy)
    {
        if (enemy.IsSkeletor)
        {
            if (GameSave.SkeletorDefeatCount == 0)
            {
                PlayVoiceOverByName("First time defeat Skeletor");
            }
            GameSave.SkeletorDefeatCount++;
        }
    }

    void OnArtifactPurchased(int artifactId)
    {
        var artifact = DataCenter.ArtifactDataDic[artifactId];
        if (artifact.Rarity == (int)ArtifactRarity.Rainbow)
        {
            if (GameSave.RainbowArtifactPurchasedCount <= 3)
            {
                // Counts 0 to 3 play RainbowArtifact1 to RainbowArtifact4. Later rainbow purchases
                // play nothing but are still counted.
                PlayVoiceOverByName("RainbowArtifact" + (GameSave.RainbowArtifactPurchasedCount + 1));
            }
            GameSave.RainbowArtifactPurchasedCount++;
        }
    }
}
