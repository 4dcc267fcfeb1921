/*
 * Holds a dropper transform reference set in the Inspector.
 */
using UnityEngine;

public class MineDropper : MonoBehaviour {

    [SerializeField]
    public Transform dropperTransform = null;
}
