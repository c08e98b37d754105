/*
 * Sets the main texture scale of a renderer in the editor while not playing, so the texture keeps
 * a fixed repeat density as the object is scaled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TilingScaler : MonoBehaviour
{
    public Material mtrl;
    public bool fromParent;
    private float x;
    private float y;
    public float tilingX = 5;
    public float tilingY = 5;

    void Update()
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            if (fromParent)
            {
                // Divides by the parent scale. With tilingX 5 and parent scale 2, x is 2.5, so a
                // local scale of 10 gives a texture scale of 4.
                x = tilingX / transform.parent.localScale.x;
                y = tilingY / transform.parent.localScale.y;
            }
            else
            {
                x = tilingX;
                y = tilingY;
            }
            // While the renderer still uses the shared mtrl, it gets its own copy first, so the
            // scale change does not alter the shared asset.
            if (GetComponent<Renderer>().sharedMaterial == mtrl) GetComponent<Renderer>().material = new Material(mtrl);
            // Without fromParent, a tilingX of 5 and a local scale of 10 give a texture scale of
            // 2.
            GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector2(transform.localScale.x / x, transform.localScale.y / y);
        }
    }
}
