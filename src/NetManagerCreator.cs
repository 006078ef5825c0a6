/*
 * Spawns the network manager prefab on Awake when no instance exists yet.
 */
using UnityEngine;

public class netManagerCreator : MonoBehaviour {

	public GameObject netManagerPrefab;

	private void Awake()
	{
		if (Singleton<NetworkManager>.instance == null)
		{
			Instantiate(netManagerPrefab);
		}
	}
}
