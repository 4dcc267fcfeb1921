/*
 * Places the local player's dot on the minimap each frame and shifts the map's pivot with that
 * position. In AR mode it also rotates the map to match the flattened camera heading. It draws
 * safe-zone and play-zone circles through shader properties on the material that MinimapImage
 * registers, and it formats a match timer. Arena positions come normalized from Arena.Current()
 * and are mapped through the origin, right and forward marker transforms.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour
{
    [SerializeField]
    private Transform dot = null;

    [SerializeField]
    private Transform origin = null;

    [SerializeField]
    private Transform right = null;

    [SerializeField]
    private Transform forward = null;

    [SerializeField]
    private Transform uv_origin = null;

    [SerializeField]
    private Transform uv_right = null;

    [SerializeField]
    private Transform uv_forward = null;

    [SerializeField]
    private float referenceRadius = 195f;

    [SerializeField]
    private Image minimapImage = null;

    [SerializeField]
    private Text timerText = null;

    [SerializeField]
    private Material globalMiniMapMaterial = null;

    /// <summary>
    /// Set by RegisterMinimapMaterial. While it is null, the zone methods skip shader writes but
    /// still mark the image dirty.
    /// </summary>
    private Material minimapMaterial = null;

    private Transform me;

    private Vector3 rightVector = Vector3.zero;
    private Vector3 forwardVector = Vector3.zero;

    private RectTransform rectTransform;

    private static MiniMap _instance;

    /// <summary>
    /// Only the first registered material schedules the one-second delayed hiding of both zones.
    /// </summary>
    private bool initialized = false;

    public static MiniMap Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        timerText.text = string.Empty;

        // The shared material starts with both zones hidden and uses the reference radius from the
        // Inspector.
        if (globalMiniMapMaterial != null)
        {
            globalMiniMapMaterial.SetInt("_ShowSafeZone", 0);
            globalMiniMapMaterial.SetInt("_ShowPlayZone", 0);
            globalMiniMapMaterial.SetFloat("_ReferenceRadius", referenceRadius);
        }
    }

    public void RegisterMinimapMaterial(Material m)
    {
        minimapMaterial = m;

        if (!initialized)
        {
            StartCoroutine(WaitThenInitialize());
            initialized = true;
        }
    }

    private IEnumerator WaitThenInitialize()
    {
        yield return new WaitForSeconds(1f);

        HidePlayZone();
        HideSafeZone();

    }

    private Vector2 rawPosition;

    void Update()
    {
        if (me == null && NetworkedPlayer.myPlayer != null)
        {
            me = NetworkedPlayer.myPlayer.transform;
        }

        // Nothing updates until the local player exists.
        if (me == null) return;

        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        // Zero means the axis vectors are not computed yet. Each is a marker's offset from origin,
        // worked out on first use.
        if (rightVector == Vector3.zero)
        {
            rightVector = right.localPosition - origin.localPosition;
        }

        if (forwardVector == Vector3.zero)
        {
            forwardVector = forward.localPosition - origin.localPosition;
        }

        rawPosition = Arena.Current().WorldPositionToNormalizedPosition(me.position);

        // Example: a rawPosition of (0.25, 1) puts the dot at origin plus a quarter of rightVector
        // plus all of forwardVector.
        dot.localPosition = origin.localPosition + Vector3.Lerp(Vector3.zero, rightVector, rawPosition.x) + Vector3.Lerp(Vector3.zero, forwardVector, rawPosition.y);

        // The pivot stays within 0.25–0.75. A rawPosition of (0.5, 0.5) gives (0.5, 0.5); (0, 1)
        // gives (0.25, 0.25).
        rectTransform.pivot = new Vector2(Mathf.Lerp(0.25f, 0.75f, 1 - rawPosition.y), Mathf.Lerp(0.25f, 0.75f, rawPosition.x));

        RotateMap();
    }

    /// <summary>
    /// Maps a normalized arena position into the material's UV range. For x, it places the value
    /// between origin and forward in local x, then renormalizes it between uv_origin and
    /// uv_forward. For y, it does the same with right and uv_right.
    /// </summary>
    private Vector3 UVCorrectedPosition(Vector2 position)
    {
        return new Vector2(Mathf.InverseLerp(uv_origin.localPosition.x, uv_forward.localPosition.x, Mathf.Lerp(origin.localPosition.x, forward.localPosition.x, position.x)),
            Mathf.InverseLerp(uv_origin.localPosition.y, uv_right.localPosition.y, Mathf.Lerp(origin.localPosition.y, right.localPosition.y, position.y)));
    }

    private Transform gameCamera;
    private Vector3 cameraForward;

    /// <summary>
    /// Runs only in AR mode. The camera forward is flattened to the horizontal plane, and its
    /// signed angle from world forward around up becomes the map's z rotation.
    /// </summary>
    private void RotateMap()
    {
        if (!GameController.arMode) return;

        if (gameCamera == null)
        {
            gameCamera = GameCamera.Instance().transform;
        }

        if(gameCamera != null)
        {
            cameraForward = gameCamera.transform.forward;
            cameraForward.y = 0f;

            rectTransform.localRotation = Quaternion.Euler(0, 0, Util.AngleSigned(Vector3.forward, cameraForward, Vector3.up));
        }
    }

    public void ShowSafeZone()
    {
        if (minimapMaterial != null)
        {
            minimapMaterial.SetInt("_ShowSafeZone", 1);
        }

        // SetMaterialDirty has the Image rebuild its material, which goes back through
        // MinimapImage.GetModifiedMaterial.
        minimapImage.SetMaterialDirty();

    }

    public void HideSafeZone()
    {
        if (minimapMaterial != null)
        {
            minimapMaterial.SetInt("_ShowSafeZone", 0);
        }

        minimapImage.SetMaterialDirty();
    }

    public void HidePlayZone()
    {
        if (minimapMaterial != null) minimapMaterial.SetInt("_ShowPlayZone", 0);

        minimapImage.SetMaterialDirty();
    }

    public void UpdateSafeZone(Vector3 position, float radius)
    {
        if (rightVector == Vector3.zero)
        {
            rightVector = right.localPosition - origin.localPosition;
        }

        if (forwardVector == Vector3.zero)
        {
            forwardVector = forward.localPosition - origin.localPosition;
        }

        // The zone centre goes through UVCorrectedPosition to land in the shader's UV space. The
        // radius is passed unchanged in z.
        rawPosition = UVCorrectedPosition(Arena.Current().WorldPositionToNormalizedPosition(position));

        if (minimapMaterial != null)
        {
            minimapMaterial.SetVector("_SafeZone", new Vector4(rawPosition.x, rawPosition.y, radius, 0));
        }

        minimapImage.SetMaterialDirty();
    }

    public void UpdatePlayWall(Vector3 position, float radius)
    {
        if (rightVector == Vector3.zero)
        {
            rightVector = right.localPosition - origin.localPosition;
        }

        if (forwardVector == Vector3.zero)
        {
            forwardVector = forward.localPosition - origin.localPosition;
        }

        rawPosition = UVCorrectedPosition(Arena.Current().WorldPositionToNormalizedPosition(position));

        Debug.LogFormat("Got UVCorrectedPosition of {0} where origin has {1} x and {2} y", rawPosition.ToString(), Mathf.InverseLerp(uv_origin.localPosition.x, uv_right.localPosition.x, origin.localPosition.x).ToString(), Mathf.InverseLerp(uv_origin.localPosition.y, uv_forward.localPosition.y, origin.localPosition.y).ToString());
        Debug.LogFormat("uv Origin is {0}, origin is {1}", uv_origin.localPosition.ToString(), origin.localPosition.ToString());

        if (minimapMaterial != null)
        {
            // Updating the play wall also turns its display on.
            minimapMaterial.SetInt("_ShowPlayZone", 1);
            minimapMaterial.SetVector("_PlayZone", new Vector4(rawPosition.x, rawPosition.y, radius, 0));
        }

        minimapImage.SetMaterialDirty();

    }

    public void ShowTime()
    {
        timerText.enabled = true;
    }

    public void HideTime()
    {
        timerText.enabled = false;
    }

    public void UpdateTime(int minutes, int seconds)
    {
        // Seconds are padded to two digits, so (3, 5) shows 3:05.
        timerText.text = string.Format("{0}:{1}", minutes.ToString(), seconds.ToString("D2"));
    }
}
