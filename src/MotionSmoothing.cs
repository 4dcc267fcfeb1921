using UnityEngine;

/// <summary>
/// Keeps the slider value in a static field so other code can read it without a reference to the
/// slider.
/// </summary>
public class MotionSmoothing : MonoBehaviour
{
    public static float value = 0f;


    void Awake()
    {
        // store the slider's value on awake
        value = GetComponent<UnityEngine.UI.Slider>().value;
    }

    public void OnValueChange(float val)
    {
        value = val;
    }
}
