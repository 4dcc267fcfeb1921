/*
 * After its camera renders, tells ShareSnapshot to copy the render texture into its readable
 * texture.
 */
using UnityEngine;

public class SnapshotShareCamera : MonoBehaviour
{

    [SerializeField]
    private ShareSnapshot shareSnapshot;

    void OnPostRender()
    {
        shareSnapshot.ProcessSnapshot();
    }
}
