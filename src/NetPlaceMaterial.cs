using UnityEngine;

public class NetPlaceMaterial : MonoBehaviour
{
    IPlayer myPlayer;

    public Material[] materials;
    Renderer myRend;

    // Start is called before the first frame update
    void Start()
    {
        myPlayer = GetComponentInParent<IPlayer>();
        myRend = GetComponent<Renderer>();
        Singleton<NetworkManager>.instance.networkplacechangedhook.AddListener(Refresh);
        Refresh();
    }

    // The network manager outlives this object, so its hook must not keep calling a destroyed one.
    private void OnDestroy()
    {
        if (Singleton<NetworkManager>.instance)
        {
            Singleton<NetworkManager>.instance.networkplacechangedhook.RemoveListener(Refresh);
        }
    }


    /// <summary>
    /// Finds which place slot holds this player and uses the material at that index; materials
    /// needs at least lobbySize entries.
    /// </summary>
    private void Refresh()
    {
        for (int i = 0; i < NetworkManager.lobbySize; i++)
        {
            if (Singleton<NetworkManager>.instance.GetGivenPlaceByIndex(i) == myPlayer.getMemberID())
            {
                myRend.material = materials[i];
                break;
            }
        }
    }
}
