/*
 * Holds a start transform reference assigned in the Inspector.
 */
using UnityEngine;

public class NavDoor : MonoBehaviour
{
    [SerializeField]
    public Transform startTransform;
}
