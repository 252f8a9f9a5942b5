using UnityEngine;

public class EndlessAI : Enemy
{
    float diffModifier = 1;
    /// <summary>
    /// Left empty so setup waits for SetEnemy, which must set type and difficulty before the ship
    /// spawns.
    /// </summary>
    protected override void Start()
    {
    }

    // Sets everything here to make the object work in endless mode
    public void SetEnemy(ShipType type, float statsModifier, bool hasAimbot)
    {     
        ShipType = type;
        diffModifier = statsModifier;

        // Start code here if necessary
        base.Start();
        if (hasAimbot)
        {
            EnemyFireable[] result = GetComponents<EnemyFireable>();
            for (int i = 0; i < result.Length; i++)
            {
                result[i].SetDifficulty(DifficultyType.Veteran);
            }
        }
    }

    protected override float GetDifficultyModifier()
    {
        return diffModifier;
    }
}
