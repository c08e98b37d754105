// Host-only (the Photon server's and the other client's part, not PUN API): opens rooms, adds or drops remote players, fails the connection, relays view state.
using UnityEngine;

public static class PhotonHost
{
    // A room whose master is a remote player (ID 2); the next JoinRandomRoom joins it and the local
    // player is then not the master.
    public static void OpenRoom(int maxPlayers)
    {
        Room room = new Room(maxPlayers, 2);
        room.players.Add(new PhotonPlayer(2));
        PhotonNetwork.hostRoom = room;
    }

    // A remote player joins the local client's room (ID 2 or the next free); OnPhotonPlayerConnected
    // is sent. A closed or full room lets no one in (null).
    public static PhotonPlayer AddRemotePlayer()
    {
        Room room = PhotonNetwork.currentRoom;
        if (room == null || !room.IsOpen || room.PlayerCount >= room.MaxPlayers)
        {
            Debug.Log("PhotonHost: no open room with a free place; no player added.");
            return null;
        }
        int id = 2;
        while (room.players.Exists(p => p.ID == id))
            id++;
        PhotonPlayer newPlayer = new PhotonPlayer(id);
        room.players.Add(newPlayer);
        Engine.Broadcast("OnPhotonPlayerConnected", newPlayer);
        return newPlayer;
    }

    // A remote player leaves; if it was the master, the local player becomes master
    // (OnMasterClientSwitched) before OnPhotonPlayerDisconnected is sent.
    public static void DropRemotePlayer(PhotonPlayer remote)
    {
        Room room = PhotonNetwork.currentRoom;
        if (room == null || remote == null || remote == PhotonNetwork.player || !room.players.Remove(remote))
            return;
        if (room.masterId == remote.ID)
        {
            room.masterId = PhotonNetwork.player.ID;
            Engine.Broadcast("OnMasterClientSwitched", PhotonNetwork.player);
        }
        Engine.Broadcast("OnPhotonPlayerDisconnected", remote);
    }

    // The connection drops: the client leaves its room, is disconnected and OnConnectionFail is sent.
    public static void FailConnection()
    {
        PhotonNetwork.currentRoom = null;
        PhotonNetwork.state = ClientState.Disconnected;
        Engine.Broadcast("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
    }

    // The server stops answering: the client's requests, pending or new, get no reply.
    public static void StopAnswering()
    {
        PhotonNetwork.silent = true;
    }

    // One network update: from's OnPhotonSerializeView writes a stream that to's reads.
    public static void Relay(PhotonView from, PhotonView to)
    {
        PhotonMessageInfo info = new PhotonMessageInfo();
        PhotonStream writing = new PhotonStream(true, null);
        foreach (MonoBehaviour behaviour in from.GetComponents<MonoBehaviour>())
            Engine.Call(behaviour, "OnPhotonSerializeView", writing, info);

        PhotonStream reading = new PhotonStream(false, writing.ToArray());
        foreach (MonoBehaviour behaviour in to.GetComponents<MonoBehaviour>())
            Engine.Call(behaviour, "OnPhotonSerializeView", reading, info);
    }
}
