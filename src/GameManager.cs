/*
 * Runs one escape room: a countdown in seconds, the hint cooldown and hint choice, win and defeat
 * handling, achievements and small UI helpers. Awake converts the configured minutes to seconds
 * and caches each lock's IUnlockable in hint order. Update counts both timers down every frame
 * and, on the lobby owner, pushes the remaining time once per elapsed minute through the required
 * NetworkTimeAndHelp component. Local requests in requestNewHint and hints arriving from the
 * network both end in onNetworkHint, which sets the text, restarts the cooldown and breaks the
 * solve streak that the checkLocks coroutine watches. Win and Lose raise their events and, after a
 * delay, let the owner end the networked game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(NetworkTimeAndHelp))]
public class GameManager : Singleton<GameManager>
{
	[System.Serializable]
	public class SceneData
	{
		public int VictorySceneIndex;
		public int DefeatSceneIndex;
		public float sceneLoadDelay = 7f;
	}

	[System.Serializable]
	public class Events
	{
		public UnityEvent OnVictory;
		public UnityEvent OnDefeat;
		public UnityEvent OnTimeOut;
		public UnityEvent OnHintRecieved;
		public UnityEvent OnTipRecieved;
		public UnityEvent OnTipOff;
		public UnityEvent OnPlayVideo;
		public UnityEvent OnTeleport;
	}

	[System.Serializable]
	public class RoomConfigData
	{
		public GameObject[] locksInHintOrder;
		public GameObject RoomMusic;
		public float TotalRoomTime = 99f;
		public float HintCooldown = 5f;
	}

	[System.Serializable]
	public class RoomStateData
	{
		public float RemainingRoomTime;
		public float RemainingHintTime;
	}

	public UnityEvent[] OnTeleportEvents;
	/// <summary>
	/// Starts at 0, so the first request for area 0 is ignored by OnTeleportArea.
	/// </summary>
	private int currentTeleportArea = 0;

	public RoomConfigData roomConfig;
	public SceneData sceneConfig;
	public Events eventsConfig;
	private RoomStateData roomState;
	private NetworkTimeAndHelp netScript;

    private IUnlockable[] myLocksHint;
    private int hintCounter = 0;
    private int totalHintsTaken = 0;
    private string currentHint = string.Empty;
    private string currentTip = string.Empty;
	private string nextHint;
	private string seconds;
	private bool gameover = false;
	private bool timeover = false;

	/// <summary>
	/// Per-minute time sync: sendTimeCounter is the next elapsed minute to report, and sendTimeBool
	/// stops reports near the end.
	/// </summary>
	private bool sendTimeBool = true;
	private int sendTimeCounter = 1;

    /// <summary>
    /// lastsolvedlock is the first hint-order lock that checkLocks has not yet counted;
    /// solvesinarow counts locks passed since the last hint.
    /// </summary>
    private int lastsolvedlock;
	private int solvesinarow;

	public float Timer
	{
		get { return roomState.RemainingRoomTime; }
		protected set { roomState.RemainingRoomTime = value; }
	}

	private void Awake()
	{
        if (OnTeleportEvents == null)
        {
			OnTeleportEvents = new UnityEvent[0];
        }

		solvesinarow = 0;
		netScript = GetComponent<NetworkTimeAndHelp>();

		roomState = new RoomStateData();
		// The config is in minutes while the timer runs in seconds, so 99 becomes 5940.
		Timer = roomConfig.TotalRoomTime * 60f;


		myLocksHint = new IUnlockable[roomConfig.locksInHintOrder.Length];
		for (int i = 0; i < myLocksHint.Length; i++)
		{
			myLocksHint[i] = roomConfig.locksInHintOrder[i].GetComponentInChildren<IUnlockable>();
		}
	}

	private void Start()
	{
		UpdateContents();
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.AddListener(UpdateContents);
		}

		StartCoroutine(checkLocks());
	}

	public void UpdateContents()
	{
		if (Singleton<LocalizationManager>.instance)
		{
			nextHint = Singleton<LocalizationManager>.instance.GetLocalizedValue("Room.Hints.NextHint");
			seconds = Singleton<LocalizationManager>.instance.GetLocalizedValue("Room.Hints.Seconds");
		}
		else
		{
			nextHint = "Next Hint: ";
			seconds = " seconds";
		}
	}

	private void Update()
	{
		Timer -= Time.deltaTime;
		roomState.RemainingHintTime -= Time.deltaTime;

		// timeover lets this branch run only once. OnTimeOut fires only when the network manager
		// is in time mode, but the flag is set either way.
		if (Timer < 0 && !timeover)
		{
			if (Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.timeMode)
			{
				OutOfTime();
			}
			timeover = true;
		}
		else
		{
			// Trace with TotalRoomTime 99: the first send happens once Timer drops under 98*60 =
			// 5880. Each send raises the counter, and once it passes 97 sending stops, the last
			// send coming with about two minutes left.
			if (sendTimeBool && Timer < ((roomConfig.TotalRoomTime - sendTimeCounter) * 60f))
			{
				sendTimeCounter++;
				if (sendTimeCounter > roomConfig.TotalRoomTime - 2f)
				{
					sendTimeBool = false;
				}
				if (Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.IsLocalOwner())
				{
					netScript.sendTime(Timer);
				}
			}
		}
	}

	/// <summary>
	/// Once a second, moves past consecutive solved locks from the start of the hint order. Five in
	/// a row with no hint resetting solvesinarow grants CC_SKILLED and ends the loop. A lock solved
	/// out of order is not counted until every earlier lock is done.
	/// </summary>
	private IEnumerator checkLocks()
    {
		bool possible = true;
		WaitForSeconds wfs = new WaitForSeconds(1f);
		while(possible)
        {
            while (lastsolvedlock < myLocksHint.Length  && myLocksHint[lastsolvedlock].done())
			{
				solvesinarow++;
				lastsolvedlock++;
			}
			if(solvesinarow >= 5)
            {
				SetAchievement("CC_SKILLED");
				possible = false;
            }
            yield return wfs;
        }
    }

	public void Win()
	{
		// After gameover is set, later Win calls do nothing; this also holds after Lose.
		if (!gameover)
		{
			eventsConfig.OnVictory.Invoke();
			gameover = true;
		
			if (Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.IsLocalOwner())
			{
				Singleton<NetworkManager>.instance.hintsUsed = totalHintsTaken;
				// This stores the minutes elapsed: with 99 configured and 3540 s remaining, (5940
				// - 3540) / 60 = 40.
				Singleton<NetworkManager>.instance.timeLeft = ((roomConfig.TotalRoomTime * 60f) - roomState.RemainingRoomTime) / 60f;
			}

			// Reads hintsUsed even on non-owners, where it is whatever the network manager already
			// holds; with no network manager no hint can have been taken.
			if (!Singleton<NetworkManager>.instance || Singleton<NetworkManager>.instance.hintsUsed <= 0)
            {
				Singleton<AchievementManager>.instance.setAchievement("CC_MASTER");
            }


			// Build index above 5 saves level 3, 4-5 saves 2, 2-3 saves 1 and anything lower saves
			// 0; each of the first three also grants its own achievement.
			int l = 0;
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 5)
			{
				Singleton<AchievementManager>.instance.setAchievement("CC_RUIN");
				l = 3;
			}
			else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 3)
			{
				Singleton<AchievementManager>.instance.setAchievement("CC_PACK");
				l = 2;
			}
			else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 1)
			{
				Singleton<AchievementManager>.instance.setAchievement("CC_TIME");
				l = 1;
			}


			PlayerPrefs.SetInt("levelCompleted", l);
			StartCoroutine(loadVicScene());
		}
	}

	public void SetAchievement(string achID)
    {
		Singleton<AchievementManager>.instance.setAchievement(achID);
	}

	/// <summary>
	/// Only the owner ends the networked game after the delay; other clients do nothing here.
	/// </summary>
	IEnumerator loadVicScene()
	{
		yield return new WaitForSeconds(sceneConfig.sceneLoadDelay);
		if (Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.IsLocalOwner())
		{
			Singleton<NetworkManager>.instance.SetGameStarted(false);
		}
	}

	

	public void Lose()
	{
		gameover = true;
		eventsConfig.OnDefeat.Invoke();
		StartCoroutine(loadDefScene());
	}
	
	IEnumerator loadDefScene()
	{
		yield return new WaitForSeconds(4f);
		if (Singleton<NetworkManager>.instance && Singleton<NetworkManager>.instance.IsLocalOwner())
		{
			Singleton<NetworkManager>.instance.SetGameStarted(false);
		}
	}

	private void OutOfTime()
	{
		eventsConfig.OnTimeOut.Invoke();
	}


	public void setTime(float newtime)
	{
		Timer = newtime;
	}

	public string getTime()
	{
		// Minutes and seconds, zero-padded: 125.7 s gives 02:05.
		return ((int)(Timer / 60f)).ToString("#00") + ":" + ((int)Timer % 60).ToString("00");
	}

	public float getTimeNum()
	{
		return Timer;
	}

    public float getMaxTimeNum()
    {
        return roomConfig.TotalRoomTime * 60f;
    }

    /// <summary>
    /// Only the owner, or any player in challenge mode, may ask, and only while hints are allowed
    /// and the cooldown has run out. The loop skips solved locks but stops at the last index, so
    /// once all earlier locks are done the last lock's hint is given; with no locks the method
    /// returns false. Outside challenge mode the index is also sent to the other players through
    /// NetworkTimeAndHelp.
    /// </summary>
    public bool requestNewHint()
	{
		if (Singleton<NetworkManager>.instance)
		{
			if (Singleton<NetworkManager>.instance.IsLocalOwner() || Singleton<NetworkManager>.instance.isChallenge)
			{
				if (Singleton<NetworkManager>.instance.hintsAllowed && roomState.RemainingHintTime <= 0f)
				{
					while (hintCounter < myLocksHint.Length - 1 && myLocksHint[hintCounter].done())
					{
						hintCounter++;
					}
					if (hintCounter < myLocksHint.Length)
					{
						if (!Singleton<NetworkManager>.instance.isChallenge)
						{
							netScript.sendHelp(hintCounter);
						}
						totalHintsTaken++;
                        onNetworkHint(hintCounter);

						return true;
					}
				}
			}
		}
		return false;
	}

	public void onNetworkHint(int hintIndex)
	{
		// Taking a hint breaks the streak that checkLocks counts. The cooldown is set in minutes,
		// so 5 gives 300 s.
		solvesinarow = 0;
		currentHint = myLocksHint[hintIndex].getHint();
		roomState.RemainingHintTime = roomConfig.HintCooldown * 60f;
		eventsConfig.OnHintRecieved.Invoke();
	}

	public void onGameTip(string text)
	{
		// The text is used as a localization key. GetLocalizedValue returns the key itself when it
		// is missing, so free text such as the challenge progress tips shows unchanged.
		currentTip = text;
		if(Singleton<LocalizationManager>.instance)
        {
			currentTip = Singleton<LocalizationManager>.instance.GetLocalizedValue(text);
		}
		eventsConfig.OnTipRecieved.Invoke();
	}

	public void OnTipOff()
	{
		eventsConfig.OnTipOff.Invoke();
	}


	public int getHintCounter()
	{
		return hintCounter;
	}

	public string getHint()
	{
		return currentHint;
	}

	/// <summary>
	/// Consumes the tip: a second call returns an empty string until onGameTip runs again.
	/// </summary>
	public string getTip()
	{
		var temp = currentTip;
		currentTip = string.Empty;
		return temp;
	}

	public string getHintRemaining()
	{
		return nextHint + getHintTimer().ToString("F0") + seconds;
	}

	/// <summary>
	/// Clamps at 0 because Update keeps lowering RemainingHintTime below zero.
	/// </summary>
	public float getHintTimer()
	{
		if (roomState.RemainingHintTime < 0f)
		{
			return 0f;
		}
		return roomState.RemainingHintTime;
	}


    private void OnDestroy()
    {
		if (Singleton<LocalizationManager>.instance)
		{
			Singleton<LocalizationManager>.instance.myEvents.OnChange.RemoveListener(UpdateContents);
		}
		StopAllCoroutines();
        base.OnDestroy();
    }

	public void allowNavArea(string name)
	{
		// Looks for dpadMovement on the main camera or its parents and does nothing if none is
		// found.
		dpadMovement d = Camera.main.GetComponentInParent<dpadMovement>();
		if (d)
		{
			d.allowArea(name);
		}
	}

	public void OnTeleportArea(int areaID)
    {
        // IDs out of range and the area that is already current are ignored.
        if (areaID >= 0 && areaID < OnTeleportEvents.Length && currentTeleportArea != areaID)
        {
			OnTeleportEvents[areaID].Invoke();
			currentTeleportArea = areaID;
        }
    }

	public void PlayVideo()
    {
		eventsConfig.OnPlayVideo.Invoke();
	}
}
