// Stand-in for Photon PUN 1's Room, RoomOptions and TypedLobby: plain room state, no server.
using System.Collections.Generic;

public class Room
{
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId;

    internal Room(int maxPlayers, int masterId)
    {
        MaxPlayers = maxPlayers;
        this.masterId = masterId;
        IsOpen = true;
        IsVisible = true;
    }

    public int MaxPlayers { get; set; }
    public int PlayerCount { get { return players.Count; } }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
