/*
 * Component whose Start and Update are empty; it does nothing at runtime.
 */
using UnityEngine;

public class MeshCombineChildren : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
