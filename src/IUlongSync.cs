/*
 * Contract for receiving an array of ulong values synchronized from a sender identified by its ID.
 */
using UnityEngine;

public interface IUlongSync
{
    void receiveSync(ulong senderID, ulong[] toSync);
}
