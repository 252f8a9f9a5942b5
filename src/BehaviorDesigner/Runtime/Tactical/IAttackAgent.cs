using UnityEngine;

namespace BehaviorDesigner.Runtime.Tactical
{
    // Designates that an object can be attacked.
    public interface IDamageable
    {
        void Damage(float amout);
        bool IsAlive();
    }

    // Designates that an object can attack another object.
    public interface IAttackAgent
    {
        float AttackDistance();
        bool CanAttack();
        float AttackAngle();
        /// <summary>
        /// Attack receives only a position, so the agent never gets the target itself.
        /// </summary>
        void Attack(Vector3 targetPosition);
    }
}
