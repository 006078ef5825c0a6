/*
 * Callback notified when a lock's combination changes, registered through IUnlockable.addOnChange.
 */
using UnityEngine;

public interface IUpdateCombination
{
    void updateCombination();
}
