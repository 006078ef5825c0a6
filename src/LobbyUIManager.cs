using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The lobby scene's panels: the lobby browser until a lobby is joined, then the lobby panel.
/// </summary>
public class LobbyUIManager : Singleton<LobbyUIManager>
{
    public UnityEvent OnLeaveLobby;

    public GameObject lobbyBrowserPanel;
    public GameObject lobbyPanel;
    public LevelSlider levelSlider;
    public LocalizedTextMesh messageText;

    void Start()
    {
        // Back from a game the lobby is still joined, so the lobby panel shows again.
        if (NetworkManager.instance && NetworkManager.instance.GetInLobby())
        {
            LobbyJoined();
            SetLevel(NetworkManager.instance.GetLevel());
        }
    }

    public void LobbyJoined()
    {
        lobbyBrowserPanel.SetActive(false);
        lobbyPanel.SetActive(true);
    }

    /// <summary>
    /// Writes the level's name straight into the slider's text, since the slider may not have
    /// started yet when the lobby panel has just been shown. Unknown levels leave it unchanged.
    /// </summary>
    public void SetLevel(int level)
    {
        int index = System.Array.IndexOf(levelSlider.levels, level);
        if (index >= 0)
        {
            levelSlider.GetComponent<TextMesh>().text = levelSlider.textValues[index];
        }
    }

    public void CreateFailed()
    {
        messageText.SetKey("Lobby.CreateFailed");
    }

    public void JoinFailed()
    {
        messageText.SetKey("Lobby.JoinFailed");
    }
}
