/*
 * Deals 1e9 damage to every active EnemyHealth found in the scene.
 */
using UnityEngine;
using WelbeVel;
using static Database;
using UnityEngine.Events;

public class KillAllEnemyShips : MonoBehaviour
{
    public void KillThoseMotherFuckers()
    {
        EnemyHealth[] ships = FindObjectsOfType<EnemyHealth>();
        foreach(EnemyHealth ship in ships)
        {
            ship.Damage(1000000000f);
        }
    }
}
