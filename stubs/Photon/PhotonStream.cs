// Stand-in for Photon PUN 1's PhotonStream: an ordered list of values written by one view and read by another.
using System.Collections.Generic;
using UnityEngine;

public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int currentItem;

    internal PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isReading { get { return !write; } }

    public void Serialize(ref Vector3 obj)
    {
        SerializeValue(ref obj);
    }

    public void Serialize(ref float obj)
    {
        SerializeValue(ref obj);
    }

    internal object[] ToArray()
    {
        return data.ToArray();
    }

    // Writing appends the value; reading takes the next one and leaves the value as it was when none is left.
    private void SerializeValue<T>(ref T obj)
    {
        if (write)
        {
            data.Add(obj);
        }
        else if (currentItem < data.Count)
        {
            obj = (T)data[currentItem];
            currentItem++;
        }
    }
}
