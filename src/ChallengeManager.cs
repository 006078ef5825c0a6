/*
 * Tracks a race in challenge mode, where every lobby member plays the same room and progress is
 * counted in lock steps. Reset runs only when a GameManager exists and the network manager reports
 * challenge mode. It takes the player list, zeroes one progress slot per member and hooks each
 * hint-order lock so that solving it calls moveProgress with a step value that depends on the
 * scene. moveProgress records and broadcasts the local step. Parse applies steps received from
 * others, posts a percentage tip and sets lost once someone reaches totalLocks. memberIDs and
 * progress share indices, so Reset must run before moveProgress; Parse ignores messages until
 * then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ChallengeManager : Singleton<ChallengeManager>
{
    [System.Serializable]
    public class ButtonEvents
    {
        public UnityEvent OnUpdate;
    }

    public ButtonEvents events;

    List<ulong> memberIDs;
    public int[] progress;

    public bool lost;

    /// <summary>
    /// Step count that means a player has finished; both percentage formulas divide by it.
    /// </summary>
    int _totalLocks = 23;
    public int totalLocks
    {
        get
        {
            return _totalLocks;
        }
    }

    int myProgress;
    public int localProgress
    {
        get
        {
            return myProgress;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Reads the first four bytes of data as an int in the machine's byte order. The message is
    /// dropped if data is short, Reset has not run, the sender is not a known member or the value
    /// is negative. Example: a value of 11 gives 11*100/23 = 47 in integer math, so the tip reads
    /// 47% done.
    /// </summary>
    public void Parse(ulong remoteId, byte[] data)
    {
        if (data == null || data.Length < sizeof(int) || memberIDs == null || progress == null)
        {
            return;
        }

        int memberIndex = memberIDs.IndexOf(remoteId);
        if (memberIndex < 0 || memberIndex >= progress.Length)
        {
            return;
        }

        int[] updateData = new int[1];
        System.Buffer.BlockCopy(data, 0, updateData, 0, sizeof(int));

        if (updateData[0] < 0)
        {
            return;
        }

        progress[memberIndex] = updateData[0];
        Singleton<GameManager>.instance.onGameTip(Singleton<PlayerManager>.instance.GetMemberName(remoteId) + " is " + (updateData[0] * 100 / totalLocks) + "% done");
        // Any remote player reaching totalLocks marks this client as lost.
        if (updateData[0] >= totalLocks)
        {
            lost = true;
        }
        events.OnUpdate.Invoke();
    }

    public void Reset()
    {
        if (Singleton<GameManager>.instance && Singleton<NetworkManager>.instance.isChallenge)
        {
            Debug.LogWarning("Challenger Manager - ACTIVE");
            memberIDs = Singleton<PlayerManager>.instance.GetPlayers();
            progress = new int[memberIDs.Count];
            for (int i = 0; i < progress.Length; i++)
            {
                progress[i] = 0;
            }

            myProgress = 0;


            // The starting step depends on the scene build index: above 6 gives 13, 5-6 gives 8,
            // 3-4 gives 2, anything lower gives 1. Each later lock in hint order gets the next
            // value, so in build index 5 the first three locks report 8, 9 and 10.
            int index = 1;

            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 6)
            {
                index = 13;
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 4)
            {
                index = 8;
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex > 2)
            {
                index = 2;
            }

            foreach (var item in Singleton<GameManager>.instance.roomConfig.locksInHintOrder)
            {
                IUnlockable solvable = item.GetComponentInChildren<IUnlockable>();

                // The copy is needed because index is declared outside the loop; capturing it
                // directly would make every delegate see its final value.
                int tempint = index;
                solvable.addOnSolved(delegate { moveProgress(tempint); });
                index++;
            }

        }
    }

    /// <summary>
    /// Keeps the highest step reached locally, so solving an earlier lock later never lowers it,
    /// and stores that in the local member's slot. The value broadcast is the solved lock's own
    /// step, not the kept maximum.
    /// </summary>
    public void moveProgress(int lockindex)
    {
        myProgress = Mathf.Max(lockindex, myProgress);
        progress[memberIDs.IndexOf(Singleton<NetworkManager>.instance.GetLocalId())] = myProgress;

        int[] updateData = new int[1];
        updateData[0] = lockindex;

        Singleton<NetworkManager>.instance.sendToAll(Singleton<NetworkManager>.instance.challengeNetID, updateData);

        events.OnUpdate.Invoke();
    }

    /// <summary>
    /// Returns the highest progress among the other members as a whole-number percentage of
    /// totalLocks. The local player is skipped, and the result is 0 when no one else is listed.
    /// </summary>
    public int getBestPercentage()
    {
        int bestfoundprogress = 0;
        for (int i = 0; i < memberIDs.Count; i++)
        {
            if(memberIDs[i] != Singleton<NetworkManager>.instance.GetLocalId() && progress[i] > bestfoundprogress)
            {
                bestfoundprogress = progress[i];
            }
        }

        bestfoundprogress = (bestfoundprogress * 100) / totalLocks;
        return bestfoundprogress;
    }

}
