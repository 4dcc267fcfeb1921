/*
 * Reports whether a UI element is held down by setting isPressed on pointer down and clearing it
 * on pointer up.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public bool isPressed;

    public void OnPointerDown(PointerEventData data)
    {
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData data)
    {
        isPressed = false;
    }
}
