/*
 * Shifts the player rig in steps of 0.1 units, from -1.5 to +1.5, moves the Player transform at
 * once and publishes the offset to NetworkManager.heightAdjust. After each teleport, reAdjust adds
 * the whole offset again; for example, height 3 raises the rig by 0.3.
 */
using UnityEngine;
using Valve.VR.InteractionSystem;
using UnityEngine.UI;

public class HeightAdjust : MonoBehaviour
{
	Player steamVR;
	public Text valueText;
	int height = 0;
	Transform player;

	private void Start()
	{
		steamVR = GetComponentInParent<Player>();
		if (steamVR)
		{
			player = steamVR.transform;
			if (Singleton<GameManager>.instance)
			{
				Singleton<GameManager>.instance.eventsConfig.OnTeleport.AddListener(reAdjust);
			}
		}
	}

	public void reAdjust()
	{
		if (player)
		{
			Vector3 temp = player.position;
			temp.y += 0.1f * height;
			player.position = temp;
		}
	}

	public void valueChanged()
	{
		Singleton<NetworkManager>.instance.heightAdjust = height * 0.1f;
		valueText.text = (height*0.1f).ToString();
	}

	public void Left() {
		height--;
		// At a limit the step is undone and the rig is not moved, but the offset and label are
		// still refreshed.
		if (height < -15)
		{
			height = -15;
		}
		else if (player)
		{
			Vector3 temp = player.position;
			temp.y -= 0.1f;
			player.position = temp;
		}
		valueChanged();
	}
	public void Right() {
		height++;
		if (height > 15)
		{
			height = 15;
		}
		else if (player)
		{
			Vector3 temp = player.position;
			temp.y += 0.1f;
			player.position = temp;
		}
		valueChanged();
	}
}
