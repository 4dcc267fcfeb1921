/*
 * Forwards trigger contacts from a child collider to the RagdollSplash on this object or a parent,
 * so every limb shares one splash flag.
 */
using UnityEngine;

public class RagdollSplashTrigger : MonoBehaviour
{
    RagdollSplash ragdollSplash;

    private void Start()
    {
        ragdollSplash = GetComponentInParent<RagdollSplash>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (ragdollSplash != null)
        {
            ragdollSplash.OnTriggerEnter(other);
        }
    }
}
