/*
 * On Awake, gives every material on this object's renderer the configured render queue, 3000 by
 * default.
 */
using UnityEngine;
 
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour {
    [SerializeField]
    protected int queue = 3000;
 
    protected void Awake() {
        Material[] mats = GetComponent<Renderer>().materials;
        foreach(Material mat in mats){
             mat.renderQueue = queue;
        }
    }
}
