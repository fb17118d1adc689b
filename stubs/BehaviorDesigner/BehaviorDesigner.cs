// Stand-in for Behavior Designer and its Movement and Tactical packs: the tree component, the
// Leader Follow task's shared variables and the Tactical interfaces. It runs no behaviour tree.
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class SharedGameObject
    {
        public GameObject Value;
    }

    public class BehaviorTree : MonoBehaviour
    {
        /// <summary>The tree's tasks; the scene's tree holds none.</summary>
        [System.NonSerialized] public List<Task> tasks = new List<Task>();

        public Task FindTaskWithName(string taskName) => tasks.FirstOrDefault(t => t.FriendlyName == taskName);
        public T FindTask<T>() where T : Task => tasks.OfType<T>().FirstOrDefault();
    }
}

namespace BehaviorDesigner.Runtime.Tasks
{
    public class Task
    {
        public string FriendlyName;
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    public class LeaderFollow : Task
    {
        public SharedGameObject leader = new SharedGameObject();
        public SharedGameObject[] agents = new SharedGameObject[0];
    }
}

namespace BehaviorDesigner.Runtime.Tactical
{
    public interface IAttackAgent
    {
        float AttackDistance();
        bool CanAttack();
        float AttackAngle();
        void Attack(Vector3 targetPosition);
    }

    public interface IDamageable
    {
        void Damage(float amount);
        bool IsAlive();
    }
}
