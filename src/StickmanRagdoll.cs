using UnityEngine;

/// <summary>
/// The component of the ragdoll prefab a dead tank leaves (GameManager.AddStickmanRagdoll).
/// </summary>
public class StickmanRagdoll : MonoBehaviour
{
}
