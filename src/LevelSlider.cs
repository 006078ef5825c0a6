/*
 * Shows the network level as the textValues entry whose index matches that level's position in
 * levels. The lobby owner cycles through levels with Next, while other clients refresh from lobby
 * info events.
 */
using UnityEngine;

public class LevelSlider : MonoBehaviour
{
    public string[] textValues;
    TextMesh text;
    public int[] levels;
    int currLevel;
    int maxUnlocked;
    // Start is called before the first frame update
    void Start()
    {
        // Allows one level index beyond the saved completed count. With nothing saved, maxUnlocked
        // is 1.
        maxUnlocked = PlayerPrefs.GetInt("levelCompleted", 0) + 1;
        text = GetComponent<TextMesh>();
        int curr = Singleton<NetworkManager>.instance.GetLevel();
        // If the network level is not in levels, currLevel keeps its earlier value, which is 0 at
        // startup.
        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i] == curr)
            {
                currLevel = i;
                break;
            }

        }
        text.text = textValues[currLevel];
        // Only non-owners listen for lobby updates, because the owner changes the level itself
        // through Next.
        if (Singleton<NetworkManager>.instance && !Singleton<NetworkManager>.instance.IsLocalOwner())
        {
            Singleton<NetworkManager>.instance.myEvents.OnLobbyInfo.AddListener(UpdateValue);
        }

    }
    public void UpdateValue()
    {
        int curr = Singleton<NetworkManager>.instance.GetLevel();

        for (int i = 0; i < levels.Length; i++)
        {
            if (levels[i] == curr)
            {
                currLevel = i;
                break;
            }

        }
        text.text = textValues[currLevel];
    }
    public void Next()
    {
        if (Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.IsLocalOwner())
        {


            currLevel++;
            // maxUnlocked is compared with the index, not the level value. For example, with
            // maxUnlocked 1 and four levels, repeated calls go through indices 0, 1, 0, 1.
            if (currLevel >= levels.Length || currLevel > maxUnlocked)
            {
                currLevel = 0;
            }
            // The network level is set before the label is updated, so the text always matches
            // what was sent.
            Singleton<NetworkManager>.instance.SetLevel(levels[currLevel]);
            text.text = textValues[currLevel];
        }
    }
}
