// Stand-in for Photon PUN 1's small types: PunRPC attribute, PhotonTargets, ClientState, DisconnectCause, PhotonMessageInfo.
using System;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    Joining,
    Joined,
    Disconnected
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    DisconnectByServerTimeout
}

public struct PhotonMessageInfo
{
}
