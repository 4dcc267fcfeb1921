/*
 * Every frame, tints each child Text and Image with a colour that oscillates between colorA and
 * colorB; ChangeColors swaps the pair.
 */
using UnityEngine;
using UnityEngine.UI;

public class SinColor : MonoBehaviour
{
    [SerializeField]
    private Color colorA;

    [SerializeField]
    private Color colorB;

    [SerializeField]
    private float speed;

    void Update()
    {
        foreach(Text lbl in this.GetComponentsInChildren<Text>())
        {
            // (sin + 1) / 2 runs from 0 to 1, so the colours sweep from A to B with a period of
            // 2π/speed; speed 2 gives about 3.14 s.
            lbl.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1) * 0.5f);
        }
            
        foreach(Image img in this.GetComponentsInChildren<Image>())
        {
            img.color = Color.Lerp(colorA, colorB, (Mathf.Sin(speed * Time.time) + 1) * 0.5f);
        }
    }

    public void ChangeColors(Color colA, Color colB)
    {
        this.colorA = colA;
        this.colorB = colB;
    }
}
