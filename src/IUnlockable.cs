/*
 * Contract for combination locks: digits are set by index, unlocking is attempted or forced, and
 * observers can subscribe to combination changes and to solving.
 */
using UnityEngine;
using UnityEngine.Events;

public interface IUnlockable
{
    void changeDigit(int index, int value);
    void Unlock();
    bool tryUnlock(bool networkUse = false);
    bool done();
    int getLockLength();
    int[] getCurrCombination();
    void addOnChange(IUpdateCombination obj);
    string getHint();
    void addOnSolved(UnityAction call);
}
