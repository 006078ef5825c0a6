/*
 * Deactivates its own GameObject every time it becomes enabled, so the object never stays active.
 */
using UnityEngine;

public class AutoDisabler : MonoBehaviour
{

    void OnEnable()
    {
        gameObject.SetActive(false);
    }
}
