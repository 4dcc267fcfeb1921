/*
 * Declares empty Start and Update callbacks, so it does no work.
 */
using UnityEngine;

public class SignInButton : MonoBehaviour
{
    void Start()
    {
    }

    void Update() { }
}
