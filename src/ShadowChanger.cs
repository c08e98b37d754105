/*
 * Persistent single-instance holder of two shadow materials whose textures are swapped per
 * location. Awake keeps the first instance across scene loads and destroys later copies.
 * LoadTextures loads Barrel and Robot textures from a Resources folder named by the location.
 */
using UnityEngine;

public class ShadowChanger : MonoBehaviour
{
    [SerializeField]
    Material barrelShadowMat;
    
    [SerializeField]
    Material robotShadowMat;
    public static ShadowChanger instance = null;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void LoadTextures(string location)
    {
        // For location "X" this loads "Textures/Shadows/X/Barrel"; a missing resource yields null,
        // which clears the texture.
        barrelShadowMat.mainTexture = Resources.Load("Textures/Shadows/" + location + "/Barrel") as Texture;
        robotShadowMat.mainTexture = Resources.Load("Textures/Shadows/" + location + "/Robot") as Texture;
    }
}
