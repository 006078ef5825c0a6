/*
 * Contract for objects that take damage at a raycast hit, can be killed, and report whether they
 * have died.
 */
using UnityEngine;

public interface IDamageable
{
    void Damage(int amount, int position, RaycastHit hit);
    void Die();
    bool Died();
}
