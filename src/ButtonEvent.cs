using UnityEngine;
using UnityEngine.Events;

public class ButtonEvent : MonoBehaviour
{
    public UnityEvent OnPush;
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Public so other components can fire the listeners set on OnPush.
    /// </summary>
    public void Trigger()
    {
        OnPush.Invoke();
    }
}
