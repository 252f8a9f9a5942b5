/*
 * Sets up a story mission whose destructible targets are scaled to the current enemy data and
 * story quest. Unity calls Awake, then OnEnable, then Start. Awake picks up the shared enemy data.
 * OnEnable fills in that data if it is missing, then sets up the destructibles and applies
 * level-scaled stats to them. Start ties the mission's DestroyTargets condition to the same
 * destructibles before the base mission starts.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Quests;

public class StoryMission : Mission
{
    public MissionDestructibles DynamicDestructibles;
    public NodeNetwork spawnNetwork;
    public Transform PlayerSpawner;
    public Transform SpawnParent;

    GameObject spawnPrefab;
    MissionMap.EnemyShipData enemyShipData;
    protected override void OnEnable()
    {
        base.OnEnable();
        

        // When no enemy data came from PlayerData, new data is built from the current story
        // quest's required level and stored back so other readers see the same data.
        if (enemyShipData == null)
        {
            Debug.LogError("Enemy ship data is null, creating new one");
            enemyShipData = new MissionMap.EnemyShipData(WelbeVel.Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[WelbeVel.Singleton<Account>.Instance.CurrentStoryQuestIndex].LevelRequired, false);
            PlayerData.CurrentEnemy = enemyShipData;
        }

        // Runs on every enable, so re-enabling sets up the destructibles and their stats again.
        if (DynamicDestructibles != null)
        {
            DynamicDestructibles.SetDestructibles();
            SetEnemyValues(DynamicDestructibles.DestructibleItems);
        }
           
    }

    protected override void OnDisable()
    {
        base.OnDisable();
      
    }

    protected void Awake()
    {
        enemyShipData = PlayerData.CurrentEnemy;
    }

    protected override void Start()
    {

        ObjectiveConditionData data = null;
        // If several DestroyTargets conditions exist, only the last one found is updated.
        for (int i1 = 0; i1 < Objectives.Count; i1++)
        {
            for (int i2 = 0; i2 < Objectives[i1].ObjectiveConditionData.Count; i2++)
            {
                if(Objectives[i1].ObjectiveConditionData[i2].ConditionType == ConditionType.DestroyTargets)
                {
                    data = Objectives[i1].ObjectiveConditionData[i2];
                }
            }
        }

        if (data != null)
        {
            // The number of targets required becomes the number of destructible items, so all of
            // them must be destroyed.
            data.RequiredTargets = (uint)DynamicDestructibles.DestructibleItems.Length;
            data.Destructibles = new MissionDestructibles[]{DynamicDestructibles};
        }
           
        base.Start();
    }


    public void SetEnemyValues(Transform[] enemies)
    {

        int amount = enemies.Length;
        Enemy e;
        GroundEnemy ge;
        Health h;

        // Quests not listed below keep the full modifier of 1. Lower values weaken damage and
        // armor for that quest.
        float destructableModifier = 1;
        StoryQuestID questID = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex].ID;

        if(questID == StoryQuestID.StoryQuest2)
        {
            destructableModifier = 0.25f;
        }


        if (questID == StoryQuestID.StoryQuest3)
        {
            destructableModifier = 0.25f;
        }

        if (questID == StoryQuestID.StoryQuest4)
        {
            destructableModifier = 0.25f;
        }

        if(questID == StoryQuestID.StoryQuest5)
        {
            destructableModifier = 0.4f;
        }

        if (questID == StoryQuestID.StoryQuest6)
        {
            destructableModifier = 0.55f;
        }

        if (questID == StoryQuestID.StoryQuest7)
        {
            destructableModifier = 0.5f;
        }

        if (questID == StoryQuestID.StoryQuest8)
        {
            destructableModifier = 0.5f;
        }


        if (questID == StoryQuestID.StoryQuest9)
        {
            destructableModifier = 0.75f;
        }

        float scaleModifier = 0.5f;
        // The level is half the enemy level, truncated and clamped to 1..100. Enemy level 3 gives
        // 1 (from 1.5), and level 1 gives 0, which is raised to 1.
        int level = Mathf.Clamp((int)(enemyShipData.Level * scaleModifier), 1, 100);
        float damage = (10 + 5 * level) * destructableModifier;
        // For example, with enemy level 20 on StoryQuest5 (modifier 0.4), the level is 10. Damage
        // is (10 + 50) * 0.4 = 24, armor is (11 + 5 * 10) * 0.8 = 48.8, sail integrity is 12.2,
        // and speed is 22.
        float armor = (11f + (4f + 0.1f * level) * level) * (destructableModifier * 2);
        float speed = 20f + 0.2f * level;

        for (int i = 0; i < amount; ++i)
        {
            e = enemies[i].GetComponent<Enemy>();
            h = enemies[i].GetComponent<Health>();
            // Health is set on every item before the type checks, so each item needs a Health
            // component. Items with neither an Enemy nor a GroundEnemy component get health values
            // only.
            h.StartHealth = armor;
            h.StartSailIntegrity = armor / 4;
            // An Enemy component takes precedence, and GroundEnemy is looked up only when there is
            // none.
            if (e != null)
            {
                e.Level = level;
                e.Damage = damage;
                e.Speed = speed;

            }
            else
            {
                ge = enemies[i].GetComponent<GroundEnemy>();
                if (ge != null)
                {
                    ge.Level = level;
                    ge.Damage = damage;
                    ge.Speed = speed;
                }
            }
        }
    }
}
