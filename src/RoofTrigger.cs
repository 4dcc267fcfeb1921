/*
 * Hides a set of roof panels while the local player is inside this trigger and shows them again
 * once the player has fully left. A contact counter tracks how many of the local player's
 * colliders are inside, so colliders entering and leaving in turn keep the roof hidden until the
 * last one exits. RegisterRoofPanels fills the panel list by overlap queries against the Roof
 * layer, replacing whatever list was assigned before.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoofTrigger : MonoBehaviour
{
    [SerializeField]
    private GameObject[] roofPanels;

    /// <summary>
    /// Counts the local player's colliders that are currently inside; other objects never change
    /// it. Example: two colliders enter (1, then 2) and one leaves (1), so the roof stays hidden
    /// until the second one leaves (0).
    /// </summary>
    private int contacts = 0;
    private NetworkedPlayer contactPlayer;

    private void OnTriggerEnter(Collider other)
    {
        contactPlayer = other.gameObject.GetComponentInParent<NetworkedPlayer>();
        if (contactPlayer != null && contactPlayer == NetworkedPlayer.myPlayer)
        {
            contacts++;
        }

        // Hide runs on the 0-to-1 step; later entries push the count past 1 and do nothing.
        if (contacts == 1)
        {
            this.Hide();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        contactPlayer = other.gameObject.GetComponentInParent<NetworkedPlayer>();
        if (contactPlayer != null && contactPlayer == NetworkedPlayer.myPlayer)
        {
            contacts--;
        }

        // Clamping to zero keeps the count from going negative when an exit arrives without a
        // matching counted entry, and the panels are shown again.
        if (contacts <= 0)
        {
            contacts = 0;
            this.Show();
        }
    }

    private void Show()
    {
        for (int i = 0; i < roofPanels.Length; i++)
        {
            roofPanels[i].gameObject.SetActive(true);
        }
    }

    private void Hide()
    {
        for (int i = 0; i < roofPanels.Length; i++)
        {
            roofPanels[i].gameObject.SetActive(false);
        }
    }

    public void RegisterRoofPanels()
    {
        Debug.LogFormat("Registering roof panels");
        List<GameObject> foundRoofPanels = new List<GameObject>();

        BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider collider in colliders)
        {
            // The box is the collider's own: its centre, half its scaled size and its rotation.
            // QueryTriggerInteraction.Collide includes trigger roof colliders.
            Collider[] roofColliders = Physics.OverlapBox(collider.transform.TransformPoint(collider.center), Vector3.Scale(collider.size, collider.transform.lossyScale) / 2.0f, collider.transform.rotation, 1 << LayerMask.NameToLayer("Roof"), QueryTriggerInteraction.Collide);
            foreach (Collider roofCollider in roofColliders)
            {
                // A panel overlapped by several child boxes is added only once.
                if (!foundRoofPanels.Contains(roofCollider.gameObject))
                {
                    foundRoofPanels.Add(roofCollider.gameObject);
                    Debug.LogFormat("Adding {0}", roofCollider.gameObject.name);
                }
            }
      
        }

        Debug.LogFormat("Found {0} roof panels", foundRoofPanels.Count);

        // Assign found panels to private field
        roofPanels = foundRoofPanels.ToArray();
    }

}
