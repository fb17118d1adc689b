using UnityEngine;
using BehaviorDesigner.Runtime.Tactical;

/// <summary>
/// 飞镖和箭: flies at speed to a point (or to its target while it has one), then sticks to the
/// target and damages it.
/// </summary>
public class Bullets : MonoBehaviour
{
    public float speed;

    bool isFlying;
    Vector3 flyPoint;
    Transform flyTarget;
    float flyDamage;

    public void startSpearFly(Vector3 point, float damage, Transform target)
    {
        flyPoint = point;
        flyDamage = damage;
        flyTarget = target;
        isFlying = true;
    }

    void Update()
    {
        if (!isFlying)
        {
            return;
        }
        Vector3 destination = flyTarget != null ? flyTarget.position : flyPoint;
        transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        if (transform.position != destination)
        {
            return;
        }
        isFlying = false;
        if (flyTarget != null)
        {
            // 插在目标身上
            transform.SetParent(flyTarget);
            IDamageable damageable = flyTarget.GetComponentInParent<IDamageable>();
            if (damageable != null)
            {
                damageable.Damage(flyDamage);
            }
        }
    }
}
