// Stand-in for Photon PUN 1's PhotonView: owner, isMine and RPCs run locally on this object's [PunRPC] methods.
using System;
using System.Reflection;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
    public int viewID;
    // 0 is the scene (room) as owner; otherwise the owner's player ID.
    public int ownerId;

    public PhotonPlayer owner
    {
        get { return PhotonNetwork.FindPlayer(ownerId); }
    }

    // As PUN: mine when the local player owns it, or on the master when the owner is the scene or
    // has left the room.
    public bool isMine
    {
        get
        {
            if (ownerId == PhotonNetwork.player.ID)
                return true;
            bool ownerActive = ownerId != 0 && PhotonNetwork.FindPlayer(ownerId) != null;
            return !ownerActive && PhotonNetwork.isMasterClient;
        }
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        ownerId = newOwner.ID;
    }

    // The other client is not there; targets that include this client run the method here and now.
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (PhotonNetwork.room == null)
        {
            Debug.Log("PhotonView " + viewID + ": RPC " + methodName + " can only be sent in a room; not run.");
            return;
        }

        bool runsHere = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
            || target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer
            || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
        if (!runsHere)
            return;

        bool found = false;
        foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
        {
            if (IsRpc(behaviour.GetType(), methodName))
            {
                Engine.Call(behaviour, methodName, parameters);
                found = true;
            }
        }
        if (!found)
            Debug.Log("PhotonView " + viewID + " has no method \"" + methodName + "\" marked with [PunRPC].");
    }

    // The nearest method of that name, as the engine finds it, must carry [PunRPC].
    private static bool IsRpc(Type type, string methodName)
    {
        MethodInfo method = Engine.FindMethod(type, methodName);
        return method != null && method.IsDefined(typeof(PunRPC), true);
    }
}
