/*
 * Rebuilds a tile's visuals as children of this object. It clears the existing children, then
 * instantiates the tile prefab at the local origin with a random quarter-turn on each allowed
 * axis, and instantiates the shadow prefab at a fixed local offset. SelectionBase makes a
 * scene-view click on any child select this object.
 */
using UnityEngine;

[SelectionBase]
public class TileElement : MonoBehaviour
{
    public GameObject tile;
    public GameObject shadow;
    /// <summary>
    /// Not read by any code in this class.
    /// </summary>
    public int currentIndex = 0;

    /// <summary>
    /// Each enabled axis gets one of 0, 90, 180 or 270 degrees.
    /// </summary>
    public bool needRandomRotationX = true;
    public bool needRandomRotationY = true;
    public bool needRandomRotationZ = true;

    void Start()
    {

    }
    
    void Update()
    {

    }

    public void RefreshView()
    {
        RemoveAllChildren();

        GameObject element = Instantiate(tile);
        if (element)
        {
            element.transform.parent = transform;
            element.transform.localPosition = Vector3.zero;
            int rotX = 0, rotY = 0, rotZ = 0;
            if (needRandomRotationX)rotX = Random.Range(0, 4) * 90;
            if (needRandomRotationY)rotY = Random.Range(0, 4) * 90;
            if (needRandomRotationZ)rotZ = Random.Range(0, 4) * 90;

            element.transform.localEulerAngles = new Vector3(rotX, rotY, rotZ);
        }

        element = Instantiate(shadow);
        if (element)
        {
            element.transform.parent = transform;
            // Fixed offset that places the shadow under and beside the tile.
            element.transform.localPosition = new Vector3(0.43f, -1.49f, 0.09f);
        }
    }

    /// <summary>
    /// Builds the same result as RefreshView.
    /// </summary>
    public void RefreshWithIndex()
    {
        RemoveAllChildren();
        GameObject element = Instantiate(tile);
        if (element)
        {
            element.transform.parent = transform;
            element.transform.localPosition = Vector3.zero;
            int rotX = 0, rotY = 0, rotZ = 0;
            if (needRandomRotationX) rotX = Random.Range(0, 4) * 90;
            if (needRandomRotationY) rotY = Random.Range(0, 4) * 90;
            if (needRandomRotationZ) rotZ = Random.Range(0, 4) * 90;

            element.transform.localEulerAngles = new Vector3(rotX, rotY, rotZ);
        }

        element = Instantiate(shadow);
        if (element)
        {
            element.transform.parent = transform;
            element.transform.localPosition = new Vector3(0.43f, -1.49f, 0.09f);
        }
    }

    private void RemoveAllChildren()
    {
        int children = transform.childCount;
        // Goes in reverse because DestroyImmediate removes each child at once, which shifts the
        // indices of the remaining children.
        for (int i = children - 1; i >= 0; --i)
        {
            // DestroyImmediate is used because it also works in the editor outside play mode.
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }

    private bool GameObjectInArray(GameObject obj, GameObject[] ar)
    {
        if (obj)
        {
            foreach (GameObject o in ar)
            {
                // Matches a copy made by Instantiate, whose name gets the "(Clone)" suffix.
                if (obj.name == o.name + "(Clone)")
                {
                    return true;
                }
            }
        }

        return false;
    }
}
