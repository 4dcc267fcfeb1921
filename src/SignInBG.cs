/*
 * Dismiss deactivates this GameObject, hiding it along with its children.
 */
using UnityEngine;

public class SignInBG : MonoBehaviour
{
    public void Dismiss()
    {
        this.gameObject.SetActive(false);
    }
}
