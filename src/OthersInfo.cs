/*
 * Serializable options record; the constructor fills defaults and ignores its int argument.
 */
using UnityEngine;

[System.Serializable]
public class OthersInfo
{
    public bool isSound;
    public bool isMusic;
    public bool useControlLeftHand;
    public string typeControl;
    public string quality;

    public OthersInfo(int value)
    {
        isSound = true;
        isMusic = true;
        useControlLeftHand = false;
        typeControl = "PadShootAutoAim";
        quality = "Medium";
    }
}
