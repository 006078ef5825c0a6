using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void BootMakesTheNetworkManagerOnceAndSpawnsTheLocalPlayer()
    {
        World.Boot();
        Assert.NotNull(World.Net);
        Assert.NotNull(World.Net.GetComponent<SteamworksSDK>());
        Assert.Equal(SteamStandIn.LocalUserId, World.Net.GetLocalId());
        Assert.Equal(60, Application.targetFrameRate);
        FirstPersonController player = World.Find<FirstPersonController>();
        Assert.True(player.isLocalPlayer);
        Vector3 spawn = GameObject.FindGameObjectWithTag("SpawnPoint").transform.position;
        Assert.Equal(spawn.x, player.transform.position.x, 3);

        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Loop.Step(2);
        Assert.Single(Object.FindObjectsOfType<NetworkManager>());
    }
}
