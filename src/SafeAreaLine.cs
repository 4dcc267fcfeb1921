/*
 * Fits a circular line to a given radius by scaling its transform uniformly and retuning the
 * line's texture tiling and width; a zero or negative radius collapses it to zero scale.
 */
using UnityEngine;

public class SafeAreaLine : MonoBehaviour
{
    [SerializeField]
    public int segments = 36;

    public void SetRadius(float radius)
    {
        if (radius <= 0)
        {
            this.transform.localScale = Vector3.zero;
            return;
        }

        this.transform.localScale = Vector3.one * radius;

        // set mainTextureScale and width for good looks
        const float scaleMultiplier = 0.125f;
        // Example: radius 60 gives tiling x = 7.5 and width 0.8/60 ≈ 0.0133; the change goes
        // through sharedMaterial, so every renderer using that material is affected.
        var x = scaleMultiplier * Mathf.Round(radius);
        var y = 1;
        var width = 0.8f / radius;

        var line = GetComponentInChildren<LineRenderer>();
        line.sharedMaterial.SetTextureScale("_MainTex", new Vector2(x, y));
        line.startWidth = line.endWidth = width;
    }
}
