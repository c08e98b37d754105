// Stand-in for Photon PUN 1's PhotonPlayer: a player in the room, known by its actor ID.
public class PhotonPlayer
{
    internal PhotonPlayer(int id)
    {
        ID = id;
    }

    public int ID { get; private set; }
}
