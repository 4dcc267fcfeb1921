/*
 * Share raises the static isSharing flag, and a coroutine clears it five seconds later.
 */
using UnityEngine;
using System.Collections;

public class ShareButton : MonoBehaviour
{
    public static bool isSharing = false;

    public void Share()
    {
        isSharing = true;
        StartCoroutine(WaitThenSetNotSharing());
    }

    IEnumerator WaitThenSetNotSharing()
    {
        yield return new WaitForSeconds(5.0f); // after 5 seconds reset isSharing
        isSharing = false;
    }
}
