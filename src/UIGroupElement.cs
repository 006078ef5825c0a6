/*
 * Exposes a menu entry's use, left, right, highlight and dehighlight actions as UnityEvents. The
 * entry is dehighlighted at Start and when disabled. isLeftRight counts only listeners set in the
 * Inspector, because GetPersistentEventCount ignores ones added from code.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIGroupElement : MonoBehaviour
{
    public UnityEvent OnUse, OnLeft, OnRight, OnHightlight, OnDehighlight;

    public bool isLeftRight
    {
        get
        {
            return OnLeft.GetPersistentEventCount() != 0 || OnRight.GetPersistentEventCount() != 0;
        }
    }

    private void Start()
    {
        Dehighlight();
    }

    public void Trigger()
    {
        OnUse.Invoke();
    }
    public void TriggerLeft()
    {
        OnLeft.Invoke();
    }
    public void TriggerRight()
    {
        OnRight.Invoke();
    }
    public void Highlight()
    {
        OnHightlight.Invoke();
    }
    public void Dehighlight()
    {
        OnDehighlight.Invoke();
    }

    public void OnDisable()
    {
        Dehighlight();
    }
}
