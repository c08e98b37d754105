// Stand-in for Photon PUN 1's PhotonNetwork: one client, no server; answers come as callbacks on the next frame.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    // The room a host opened for JoinRandomRoom to find (see PhotonHost).
    internal static Room hostRoom;
    internal static Room currentRoom;
    internal static ClientState state;
    // Set by the host (PhotonHost.StopAnswering): requests get no reply, as on a stalled network.
    internal static bool silent;
    private static int lastViewId;

    static PhotonNetwork()
    {
        Engine.OnReset += Reset;
        Reset();
    }

    private static void Reset()
    {
        hostRoom = null;
        currentRoom = null;
        state = ClientState.PeerCreated;
        silent = false;
        lastViewId = 0;
        // Here these are only stored and read back; in PUN they set how many times a second
        // messages and serialized view state are sent.
        sendRate = 20;
        sendRateOnSerialize = 10;
        automaticallySyncScene = false;
    }

    public static int sendRate { get; set; }
    public static int sendRateOnSerialize { get; set; }
    public static bool automaticallySyncScene { get; set; }

    public static readonly PhotonPlayer player = new PhotonPlayer(1);

    public static Room room
    {
        get { return currentRoom; }
    }

    public static ClientState connectionStateDetailed
    {
        get { return state; }
    }

    public static bool isMasterClient
    {
        get { return currentRoom != null && currentRoom.masterId == player.ID; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return currentRoom != null ? currentRoom.players.ToArray() : new PhotonPlayer[] { player }; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.Log("ConnectUsingSettings() failed. Can only connect while disconnected. Current state: " + state);
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        Engine.Post(() =>
        {
            if (silent || state != ClientState.ConnectingToMasterserver)
                return;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                state = ClientState.Disconnected;
                Engine.Broadcast("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            }
            else
            {
                state = ClientState.ConnectedToMaster;
                Engine.Broadcast("OnConnectedToMaster");
            }
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (state != ClientState.ConnectedToMaster)
        {
            Debug.Log("JoinRandomRoom failed. Client is not connected to the master server. Current state: " + state);
            return false;
        }
        state = ClientState.Joining;
        Engine.Post(() =>
        {
            if (silent || state != ClientState.Joining)
                return;
            Room found = hostRoom;
            if (found != null && found.IsOpen && found.IsVisible && found.PlayerCount < found.MaxPlayers)
            {
                hostRoom = null;
                found.players.Add(player);
                currentRoom = found;
                state = ClientState.Joined;
                Engine.Broadcast("OnJoinedRoom");
            }
            else
            {
                state = ClientState.ConnectedToMaster;
                object[] codeAndMsg = { (short)32760, "No match found" };
                Engine.Broadcast("OnPhotonRandomJoinFailed", new object[] { codeAndMsg });
            }
        });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (state != ClientState.ConnectedToMaster)
        {
            Debug.Log("CreateRoom failed. Client is not connected to the master server. Current state: " + state);
            return false;
        }
        state = ClientState.Joining;
        Engine.Post(() =>
        {
            if (silent || state != ClientState.Joining)
                return;
            // roomName and typedLobby are ignored here, whereas PUN creates the room under that
            // name in that lobby.
            currentRoom = new Room(roomOptions != null ? roomOptions.MaxPlayers : 0, player.ID);
            currentRoom.players.Add(player);
            state = ClientState.Joined;
            Engine.Broadcast("OnCreatedRoom");
            Engine.Broadcast("OnJoinedRoom");
        });
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        // Loads the scene locally only, and automaticallySyncScene has no effect; with that flag
        // set, PUN also makes the other clients in the room load it.
        SceneManager.LoadScene(levelName);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (currentRoom == null)
        {
            Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        // group is ignored and no copy appears on another client, unlike PUN, which instantiates
        // the object for every client in the room.
        return Spawn(prefabName, position, rotation, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.Log("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the master client.");
            return null;
        }
        return Spawn(prefabName, position, rotation, 0);
    }

    // Only the view's owner (or the master for the scene or a player who left) may remove it from the room.
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
            return;
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.Log("Failed to 'network-remove' GameObject because it has no PhotonView: " + targetGo.name);
            return;
        }
        if (currentRoom != null && !view.isMine)
        {
            Debug.Log("Failed to 'network-remove' GameObject. Client is neither owner nor master client: " + targetGo.name);
            return;
        }
        Object.Destroy(targetGo);
    }

    public static void Disconnect()
    {
        if (state == ClientState.PeerCreated || state == ClientState.Disconnected)
            return;
        currentRoom = null;
        // No OnDisconnectedFromPhoton is broadcast here, unlike PUN, which sends it once the
        // disconnect completes.
        state = ClientState.Disconnected;
    }

    internal static PhotonPlayer FindPlayer(int id)
    {
        if (currentRoom == null)
            return id == player.ID ? player : null;
        return currentRoom.players.Find(p => p.ID == id);
    }

    private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the prefab is in a Resources folder.");
            return null;
        }
        GameObject copy = Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in copy.GetComponentsInChildren<PhotonView>(true))
        {
            lastViewId++;
            view.viewID = ownerId * 1000 + lastViewId;
            view.ownerId = ownerId;
        }
        return copy;
    }
}
