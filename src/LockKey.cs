using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A lock opened by key items: one key per entry of keyIDs. A key is accepted when an
/// InteractableGeneric whose IsKeyID matches enters the trigger. Its digits are the keys,
/// 1 accepted and 0 not.
/// </summary>
[RequireComponent(typeof(NetworkLockKey))]
public class LockKey : MonoBehaviour, IUnlockable
{
    public int[] keyIDs;
    public string hintKey = "Room.Lock.Key.Hint";
    public UnityEvent OnSolved;

    private int[] accepted;
    private List<IUpdateCombination> listeners = new List<IUpdateCombination>();
    private NetworkLockKey networkScript;
    private bool solved;

    void Awake()
    {
        networkScript = GetComponent<NetworkLockKey>();
        accepted = new int[keyIDs.Length];
    }

    private void OnTriggerEnter(Collider other)
    {
        InteractableGeneric key = other.GetComponentInParent<InteractableGeneric>();
        if (key == null)
        {
            return;
        }
        for (int i = 0; i < keyIDs.Length; i++)
        {
            if (accepted[i] == 0 && key.IsKeyID(keyIDs[i]))
            {
                changeDigit(i, 1);
                networkScript.onUse(new int[] { i, keyIDs[i] });
            }
        }
        tryUnlock();
    }

    /// <summary>
    /// Applies a key accepted on another client; a key that does not match that place is ignored.
    /// </summary>
    public void networkUnlock(int index, int keyID)
    {
        if (index >= 0 && index < keyIDs.Length && keyIDs[index] == keyID)
        {
            changeDigit(index, 1);
            tryUnlock(true);
        }
    }

    public void changeDigit(int index, int value)
    {
        accepted[index] = value;
        foreach (IUpdateCombination listener in listeners)
        {
            listener.updateCombination();
        }
    }

    public void Unlock()
    {
        if (!solved)
        {
            solved = true;
            OnSolved.Invoke();
        }
    }

    /// <summary>
    /// Keys are sent one by one as they are accepted, so nothing is sent here.
    /// </summary>
    public bool tryUnlock(bool networkUse = false)
    {
        if (System.Array.IndexOf(accepted, 0) < 0)
        {
            Unlock();
        }
        return solved;
    }

    public bool done()
    {
        return solved;
    }

    public int getLockLength()
    {
        return accepted.Length;
    }

    public int[] getCurrCombination()
    {
        return accepted;
    }

    public void addOnChange(IUpdateCombination obj)
    {
        listeners.Add(obj);
        obj.updateCombination();
    }

    public string getHint()
    {
        if (Singleton<LocalizationManager>.instance)
        {
            return Singleton<LocalizationManager>.instance.GetLocalizedValue(hintKey);
        }
        return hintKey;
    }

    public void addOnSolved(UnityAction call)
    {
        OnSolved.AddListener(call);
    }
}
