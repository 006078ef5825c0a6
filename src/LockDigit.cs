using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A combination lock of digits 0..MaxValue; a negative digit is blank. It opens when the digits
/// equal the solution, and every local try is sent to the other clients.
/// </summary>
[RequireComponent(typeof(NetworkLockDigit))]
public class LockDigit : MonoBehaviour, IUnlockable
{
    public int MaxValue = 9;
    public int[] solution;
    public int[] combination;
    public string hintKey = "Room.Lock.Digit.Hint";
    public UnityEvent OnSolved;

    private List<IUpdateCombination> listeners = new List<IUpdateCombination>();
    private NetworkLockDigit networkScript;
    private bool solved;

    void Awake()
    {
        networkScript = GetComponent<NetworkLockDigit>();
        // Without start digits from the inspector, every digit starts at 0.
        if (combination == null || combination.Length != solution.Length)
        {
            combination = new int[solution.Length];
        }
    }

    /// <summary>
    /// One step of a digit wheel, for InteractableUsable.OnUse: past MaxValue it wraps to 0.
    /// </summary>
    public void nextDigit(int index)
    {
        int next = combination[index] + 1;
        changeDigit(index, next > MaxValue ? 0 : next);
        tryUnlock();
    }

    public void changeDigit(int index, int value)
    {
        // Digits from the network beyond this lock's length are ignored.
        if (index < 0 || index >= combination.Length)
        {
            return;
        }
        combination[index] = value;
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

    public bool tryUnlock(bool networkUse = false)
    {
        if (!networkUse)
        {
            networkScript.onUse(combination);
        }
        for (int i = 0; i < solution.Length; i++)
        {
            if (combination[i] != solution[i])
            {
                return solved;
            }
        }
        Unlock();
        return true;
    }

    public bool done()
    {
        return solved;
    }

    public int getLockLength()
    {
        return combination.Length;
    }

    public int[] getCurrCombination()
    {
        return combination;
    }

    /// <summary>
    /// The new listener is told the current digits at once.
    /// </summary>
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
