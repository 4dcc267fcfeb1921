/*
 * Builds a posed character for a shareable rank picture, renders it to a render texture, copies
 * that into a readable texture and passes it to the native share sheet. MakeSnapshot clears the
 * previous model, dresses and arms a new body, sets the rank plaque and text, and then starts a
 * coroutine that renders the camera a moment later. ProcessSnapshot copies the pixels after
 * rendering, and SnapshotShareCamera calls it from OnPostRender. Share does nothing until that
 * copy exists, and a completed share can unlock a clothing entry. At startup the saved best
 * result, or a default, is rendered.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System.IO;
using System.Collections;

public class ShareSnapshot : MonoBehaviour 
{

	[SerializeField]
	private Camera camera;

	[SerializeField]
	private Image snapshotImage;

    [SerializeField]
	private Transform bodyParent;

	[SerializeField]
	private RenderTexture snapshotRenderTexture;

    [SerializeField]
    private Text rankText;

    [SerializeField]
    private GameObject[] rankPlaqueImages;

    [SerializeField]
    private Image frame;

	private Texture2D snapshotTexture;

	/// <summary>
	/// Set in Awake; DontDestroyOnLoad keeps the object across scene loads.
	/// </summary>
	private static ShareSnapshot _instance;

    /// <summary>
    /// Rank of the last built snapshot, used in the match-over share text.
    /// </summary>
    private int lastRank = 0;

    /// <summary>
    /// Stays 1000 unless a saved entry supplies a rank.
    /// </summary>
    public static int highestRank = 1000; // for the tutorial

    private ClothingPanelEntry prizeEntry;

    public static ShareSnapshot Instance()
    {
        return _instance;
    }

	void Awake()
    {
		_instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

    void Start()
    {
    	MakeHighestSnapshot(); // for if the player needs it
    }

    /// <summary>
    /// Stored as JSON in PlayerPrefs under highScoreInfo and fed back into MakeSnapshot.
    /// </summary>
    [System.Serializable]
    public class ShareInfo
    {
        // important:
        // rank, headId, baseClothingIds;
        // starter armors and guns:
        // armor, guns
        public int rank;
        public string headId;
        public string[] baseClothingIds;
        public Clothing.ClothingComboDescriptor[] armor;
        public Gun.GunDescriptor[] guns;
    }

    public void MakeHighestSnapshot()
    {
        // if no saved highest, generate a snapshot of a default guy with 1000+ rank

        if (PlayerPrefs.HasKey("highScoreInfo"))
        {
            string savedJson = PlayerPrefs.GetString("highScoreInfo");
            if (!string.IsNullOrEmpty(savedJson))
            {
                // A saved entry that parses wins: highestRank takes its rank, and the method
                // returns before the default is built.
                ShareInfo savedInfo = JsonUtility.FromJson<ShareInfo>(savedJson);
                if (savedInfo != null)
                {
                    highestRank = savedInfo.rank;
                    this.MakeSnapshot(savedInfo.headId, savedInfo.baseClothingIds, savedInfo.armor, savedInfo.guns, savedInfo.rank);
                    return; // early
                }
            }
        }

        // need default
        ShareInfo defaultInfo = new ShareInfo();
        // The default uses the currently selected head, shirt and pants, no armor and the default
        // gun, and it is saved so that later starts load it instead.
        defaultInfo.rank = 1000;
        defaultInfo.headId = Head.SelectedHeadId();
        defaultInfo.baseClothingIds = new string[] { Clothing.SelectedClothingId(Clothing.Type.SHIRT), Clothing.SelectedClothingId(Clothing.Type.PANTS) };
        defaultInfo.armor = new Clothing.ClothingComboDescriptor[0];
        defaultInfo.guns = new Gun.GunDescriptor[] { Gun.DefaultDescriptor() };
        string defaultJson = JsonUtility.ToJson(defaultInfo);
        if (!string.IsNullOrEmpty(defaultJson)) 
        {
            PlayerPrefs.SetString("highScoreInfo", defaultJson);
        }
        this.MakeSnapshot(defaultInfo.headId, defaultInfo.baseClothingIds, defaultInfo.armor, defaultInfo.guns, defaultInfo.rank);
    }

    void Update()
    {

    }

	public void MakeSnapshot(string headId, string[] baseClothingIds, Clothing.ClothingComboDescriptor[] armor, Gun.GunDescriptor[] guns, int rank)
    {
		// Destroy is deferred to the end of the frame, so removing children while enumerating them
		// does not disturb the loop.
		foreach (Transform t in this.bodyParent)
        {
            if (t != bodyParent) Destroy(t.gameObject);
		}
        lastRank = rank;
		Head head = Head.Create(headId);

		Body body = Body.Create(head.male);
		body.GetComponentInChildren<Animator>().SetTrigger("Snapshot");
		int snapshotPose = 6;
		body.GetComponentInChildren<Animator>().SetInteger("Pose", snapshotPose);

		body.transform.SetParent(bodyParent);
		body.transform.localScale = this.bodyParent.localScale;
		body.transform.localPosition = Vector3.zero;
		body.transform.localRotation = bodyParent.rotation;

		body.RigHead(head);
		body.RigAimUpPivot();

		if (baseClothingIds != null)
        {
			foreach (string baseClothingId in baseClothingIds)
            {
                Clothing baseClothing = PrefabFactory.Instance().CreateClothingPrefab(baseClothingId).GetComponent<Clothing>();
                if (baseClothing != null)
                {
                    body.RigClothing(baseClothing, true, true); 			
                }
			}
		}

		if (armor != null)
        {
			foreach (Clothing.ClothingComboDescriptor descriptor in armor)
            {
				if (descriptor != null && descriptor.clothingParts != null)
                {
					// In each combo, the first part that is created is rigged with first set to
					// true and the rest with false.
					bool first = true;
					foreach (Clothing.ClothingDescriptor cloth in descriptor.clothingParts)
                    {
						Clothing cl = PrefabFactory.Instance().CreateClothingPrefab(cloth.id).GetComponent<Clothing>();
						if (cl != null)
                        {
							// Each part takes the combo's type before rigging.
							cl.type = descriptor.type;
							body.RigClothing(cl, first, true);
							first = false;
						}
					}
				}
			}
		}
        
		if (guns != null)
        {
			// The list is a copy, so sorting leaves the caller's array untouched.
			List<Gun.GunDescriptor> gunDescriptors = new List<Gun.GunDescriptor>(guns);

            // sort
            gunDescriptors.Sort(delegate(Gun.GunDescriptor g1, Gun.GunDescriptor g2)
            {
                if (g1 != null && g2 == null) return -1; // Nonempty before null
                if (g1 == null && g2 != null) return 1;
                if (g1 == null && g2 == null) return 0;
                //else order
                if (g1.rarity > g2.rarity) return -1;
                if (g1.rarity < g2.rarity) return 1;
                if (g1.type > g2.type) return -1;
                if (g1.type < g2.type) return 1;
                else
                    return 0;
            });

            // After sorting, non-null guns come first, by descending rarity and then descending
            // type. For [null, rarity 1 type 2, rarity 2 type 0], the rarity 2 gun is rigged; only
            // this first gun is shown.
            if (gunDescriptors.Count > 0 && gunDescriptors[0] != null)
            {
                Gun gun = Gun.CreateFromDescriptor(gunDescriptors[0]);

				if (gun != null)
					body.RigGun(gun);
            }
        }

        for (int i = 0; i < rankPlaqueImages.Length; i++)
        {
            // Plaque i shows only for rank i + 1: rank 1 shows plaque 0, rank 3 shows plaque 2,
            // and ranks beyond the array, such as 1000, show none.
            rankPlaqueImages[i].SetActive(i == rank - 1);
        }

        // Ranks below 1 and the 1000 default get empty text.
        if (rank < 1 || rank == 1000)
        {
            this.rankText.text = string.Empty;
        }
        else
        {
            this.rankText.text = rank.OrdinalSuffix();
        }

		body.GetComponentInChildren<Head>().skipNormalStart = true;
		body.ShowShootingHead();
		StartCoroutine(WaitThenTakeSnapshot(body));
	}

	IEnumerator WaitThenTakeSnapshot(Body b)
	{
		// Waits for the frame to finish, moves the body to the HighScoreSnapshot layer, then waits
		// another 0.15 s before rendering.
		yield return new WaitForEndOfFrame();
        b.gameObject.SetLayerRecursively(LayerMask.NameToLayer("HighScoreSnapshot"));
        yield return new WaitForSeconds(0.15f);
        TakeSnapshot();
	}

	void TakeSnapshot()
	{
		// Rendering runs OnPostRender on scripts attached to this camera; if it carries
		// SnapshotShareCamera, ProcessSnapshot runs then.
		camera.Render();
	}

	public void ProcessSnapshot()
	{
        if (this.snapshotRenderTexture == null) return;
		// The previous texture is destroyed explicitly, because Unity textures are not freed when
		// the reference is replaced.
		if (this.snapshotTexture != null) Destroy(this.snapshotTexture);
		this.snapshotTexture = new Texture2D(this.snapshotRenderTexture.width, this.snapshotRenderTexture.height, TextureFormat.ARGB32, false);
		// ReadPixels reads from the active render texture, so it is set for the copy and cleared
		// afterwards.
		RenderTexture.active = this.snapshotRenderTexture;
		this.snapshotTexture.ReadPixels(new Rect(0, 0, this.snapshotRenderTexture.width, this.snapshotRenderTexture.height), 0, 0, false);
		this.snapshotTexture.Apply();
		RenderTexture.active = null;
	}


	public void Share(ClothingPanelEntry e = null)
	{
        // Returns silently until ProcessSnapshot has produced a texture.
        if (this.snapshotTexture == null) return;

        string url = "https://play.google.com/store/apps/details?id=com.example.gunsroyale";

        VoxelBusters.NativePlugins.ShareSheet iOSShare = new VoxelBusters.NativePlugins.ShareSheet();
		// The match-over menu gets text with the rank; other menus get a localized message.
		if (MenusManager.Instance ().GetCurMenuType () == MenuType.MP_MATCH_OVER) {
			iOSShare.Text = "I just got " + lastRank.OrdinalSuffix () + " in #GunsRoyale ! Come fight with me! " + url;
		} else {
			iOSShare.Text = Localizer.String ("gr_65", false) + " " + url;
		}

		iOSShare.AttachImage (this.snapshotTexture);
		NPBinding.UI.SetPopoverPointAtLastTouchPosition ();
		NPBinding.Sharing.ShowView (iOSShare, FinishedSharing);

        // Kept so that FinishedSharing can unlock it; a null entry means no prize.
        this.prizeEntry = e;
	}

    // after done sharing, maybe unlock
    void FinishedSharing(VoxelBusters.NativePlugins.eShareResult _result)
    {
        Debug.Log("Finished sharing\n");
        Debug.Log("Share Result = " + _result);
        // Only a completed share with a stored entry unlocks it and shows the confirmation.
        if (_result == VoxelBusters.NativePlugins.eShareResult.DONE && this.prizeEntry != null)
        {
            this.prizeEntry.Unlock();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_1", false));
        }
    }
}
