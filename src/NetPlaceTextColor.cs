using UnityEngine;

public class NetPlaceTextColor : MonoBehaviour
{
    IPlayer myPlayer;

    public Color[] colors;
    MeshRenderer mr;

    // Start is called before the first frame update
    void Start()
    {
        myPlayer = GetComponentInParent<IPlayer>();
        mr = GetComponent<MeshRenderer>();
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

    private void Refresh()
    {

        for (int i = 0; i < NetworkManager.lobbySize; i++)
        {
            if (Singleton<NetworkManager>.instance.GetGivenPlaceByIndex(i) == myPlayer.getMemberID())
            {
                // The renderer is fetched again if Start ran before it existed.
                if(mr == null)
                {
                    mr = GetComponent<MeshRenderer>();
                }
                // Uses mr.material, which gives this renderer its own material copy before the
                // colour is set.
                mr.material.color = colors[i];
                break;
            }
        }
    }
}
