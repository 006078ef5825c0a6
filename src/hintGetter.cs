using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint panel: while it is shown, its text holds the current hint and the time until the
/// next one.
/// </summary>
public class hintGetter : MonoBehaviour
{
    Text hintText;

    void Awake()
    {
        hintText = GetComponentInChildren<Text>(true);
    }

    void Update()
    {
        if (Singleton<GameManager>.instance)
        {
            hintText.text = Singleton<GameManager>.instance.getHint() + "\n" + Singleton<GameManager>.instance.getHintRemaining();
        }
    }
}
