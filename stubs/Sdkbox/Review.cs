// Stand-in for Sdkbox's Review (app review prompt): Show is logged.
using UnityEngine;

namespace Sdkbox
{
    public class Review : MonoBehaviour
    {
        public void Show(bool force)
        {
            Debug.Log("Review.Show " + force);
        }
    }
}
