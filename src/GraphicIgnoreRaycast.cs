/*
 * Makes this graphic let every UI raycast pass through it.
 */
using UnityEngine;

public class GraphicIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
  public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
  {
    return false;
  }
}
