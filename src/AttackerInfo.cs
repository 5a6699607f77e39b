/*
 * Pairs an attacker's transform with a damage value. The one-argument constructor starts damage at
 * zero, both fields stay writable through properties, and ToString prints them as a (name, damage)
 * pair.
 */
using UnityEngine;

public class AttackerInfo
{
    private float damage;
    private Transform attackerTransform;

    public AttackerInfo(Transform aAttackerTransform)
    {
        damage = 0;
        attackerTransform = aAttackerTransform;
    }

    public AttackerInfo(Transform aAttackerTransform, float aDamage)
    {
        damage = aDamage;
        attackerTransform = aAttackerTransform;
    }

    public override string ToString()
    {
        return "(" + attackerTransform.name + ", " + damage + ")";
    }

    public float Damage
    {
        get { return damage; }
        set { damage = value; }
    }

    public Transform Transform
    {
        get { return attackerTransform; }
        set { attackerTransform = value; }
    }
}
