using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using DDBHelper;
using UnityEngine.Events;

public class GameController : MonoBehaviour
{
  [SerializeField] private GameObject cloudPrompt;
  [SerializeField] private GameObject cloudMessage;
  [SerializeField] private Text cloudPromptText;
  [SerializeField] private Text cloudMessageText;
  [SerializeField] private BestScoresUI bestScoresUI;
  private Action cloudPromptAcceptAction;

  public void OnBackupUnlockablesPressed()
  {
    SoundManager.PlaySound2D(GameSound.Menu_Forward, 1);
    if (UnityEngine.Social.Active.localUser == null || !UnityEngine.Social.Active.localUser.authenticated)
    {
      ShowCloudPrompt(Localizer.String("gr_194", false, "Google Play") + " " + Localizer.String("gr_198"), delegate { AuthenticateForBackup(); });
    }
    else
    {
      OnAuthenticatedForBackup();
    }
  }

  public void OnRestoreUnlockablesPressed()
  {
    SoundManager.PlaySound2D(GameSound.Menu_Forward, 1);
    if (UnityEngine.Social.Active.localUser == null || !UnityEngine.Social.Active.localUser.authenticated)
    {
      ShowCloudPrompt(Localizer.String("gr_195", false, "Google Play") + " " + Localizer.String("gr_198"), delegate { AuthenticateForRestore(); });
    }
    else
    {
      OnAuthenticatedForRestore();
    }
  }

  public void AuthenticateForBackup()
  {
    // This call needs to be made before we can proceed to other calls in the Social API
    Social.localUser.Authenticate((bool success) =>
    {
      if (success && !string.Equals(Social.localUser.id, "1000"))
      {
        OnAuthenticatedForBackup();
      }
      else
      {
        ShowCloudMessage(Localizer.String("gr_199"));
      }
    });
  }

  public void AuthenticateForRestore()
  {
    // This call needs to be made before we can proceed to other calls in the Social API
    Social.localUser.Authenticate((bool success) =>
    {
      if (success && !string.Equals(Social.localUser.id, "1000"))
      {
        OnAuthenticatedForRestore();
      }
      else
      {
        ShowCloudMessage(Localizer.String("gr_199"));
      }
    });
  }

  public void OnAuthenticatedForBackup()
  {
    ShowCloudPrompt(Localizer.String("gr_200"), delegate { StoreSaveState(); });
  }

  public void OnAuthenticatedForRestore()
  {
    ShowCloudPrompt(Localizer.String("gr_200"), delegate { RestoreSaveState(); });
  }

  private void ShowCloudPrompt(string message, Action acceptAction)
  {
    cloudPromptText.text = message;
    cloudPromptAcceptAction = acceptAction;
    cloudPrompt.SetActive(true);
  }

  private void ShowCloudMessage(string message)
  {
    cloudMessageText.text = message;
    cloudMessage.SetActive(true);
  }

  public void OnCloudPromptAccept()
  {
    SoundManager.PlaySound2D(GameSound.Menu_Forward, 1);
    CloseCloudPanels();
    if (cloudPromptAcceptAction != null)
      cloudPromptAcceptAction();
  }

  public void OnCloudPromptCancel()
  {
    SoundManager.PlaySound2D(GameSound.Menu_Back, 1);
    CloseCloudPanels();
  }

  private void CloseCloudPanels()
  {
    cloudPrompt.SetActive(false);
    cloudMessage.SetActive(false);
  }

  public void StoreSaveState()
  {
    List<string> clothingIds = new List<string>();

    foreach (string id in PrefabFactory.Instance().ClothingIds())
      if (Clothing.IsIdUnlocked(id))
        clothingIds.Add(id);

    string clothingIdsValues = "[";
    for (int i = 0; i < clothingIds.Count; i++)
    {
      if (i < clothingIds.Count - 1)
        clothingIdsValues += string.Format("\"{0}\",", clothingIds[i]);
      else
        clothingIdsValues += string.Format("\"{0}\"", clothingIds[i]);
    }
    clothingIdsValues += "]";
    string platform = "EDITOR";
    string id_ddb = "0";
    string name_ddb = PlayerPrefs.GetString("playerName", "unknown");;
    id_ddb = Social.localUser.id;
    name_ddb = Social.Active.localUser.userName;

#if UNITY_ANDROID
    platform = "AND";
#elif UNITY_IOS
    platform = "IOS";
#endif

    name_ddb = (name_ddb ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
    string payload = string.Format("{{\"Item\": {{\"userId\" : {{ \"S\": \"{0}\" }},\"clothingList\" : {{ \"SS\": {1} }},\"ammoLevel\" : {{ \"N\": \"{2}\" }},\"armorLevel\" : {{ \"N\": \"{3}\" }},\"coinMultLevel\" : {{ \"N\": \"{4}\" }},\"speedLevel\" : {{ \"N\": \"{5}\" }},\"userName\" : {{ \"S\": \"{6}\" }},\"coins\" : {{ \"N\": \"{7}\" }},\"gems\" : {{ \"N\": \"{8}\" }},\"xp\" : {{ \"N\": \"{9}\" }},\"trophyUnlocked\" : {{ \"N\": \"{10}\" }}}},\"TableName\": \"GunsRoyale\"}}",
      string.Format("{0}:{1}", platform, id_ddb),
      clothingIdsValues,
      ammoLevel,
      armorLevel,
      coinMultLevel,
      speedLevel,
      name_ddb,
      numCoins,
      numGems,
      PlayerPrefs.GetInt("highScore", 0),
      PlayerPrefs.GetInt("trophyUnlocked", 0));

    Debug.LogFormat("payload ({0} bytes) :\n{1}", payload.Length, payload);

    DDBHelper.DynamoDBHTTP.Instance().SendWWWRequest(DDBHelper.DBOperation.PUT, payload, OnSaveStateStored);
  }

  public void RestoreSaveState()
  {

    string platform = "EDITOR";
#if UNITY_ANDROID
    platform = "AND";
#elif UNITY_IOS
    platform = "IOS";
#endif
    string id_ddb = "0";
    id_ddb = Social.localUser.id;

    string payload = string.Format("{{\"Key\": {{\"userId\" : {{ \"S\": \"{0}\" }}}},\"TableName\": \"GunsRoyale\"}}",
      string.Format("{0}:{1}", platform,id_ddb));
    DDBHelper.DynamoDBHTTP.Instance().SendWWWRequest(DDBHelper.DBOperation.GET, payload, OnSaveStateRestored);
  }

  private void OnSaveStateStored(WWW response)
  {
    if (response != null && Util.GetResponseCode(response) == 200)
    {
      SoundManager.PlaySound2D(GameSound.Menu_Results_Regular, 1);
      ShowCloudMessage(Localizer.String("gr_211"));
    }
    else
    {
      SoundManager.PlaySound2D(GameSound.Menu_Error, 1);
      ShowCloudMessage(Localizer.String("gr_212"));
    }
  }

  private void OnSaveStateRestored(WWW response)
  {
    if (response != null && Util.GetResponseCode(response) == 200 && !string.IsNullOrEmpty(response.text))
    {
      DBRestoreResponse saveStateResponse = JsonUtility.FromJson<DBRestoreResponse>(response.text);
      if (saveStateResponse != null)
      {
        if (saveStateResponse.Item != null && saveStateResponse.Item.clothingList != null && saveStateResponse.Item.clothingList.SS != null && saveStateResponse.Item.clothingList.SS.Length > 0)
        {
          if (saveStateResponse.Item.ammoLevel != null && !string.IsNullOrEmpty(saveStateResponse.Item.ammoLevel.N))
          {
            ammoLevel = int.Parse(saveStateResponse.Item.ammoLevel.N);
            PlayerPrefs.SetInt("ammoLevel", ammoLevel);
          }
          if (saveStateResponse.Item.armorLevel != null && !string.IsNullOrEmpty(saveStateResponse.Item.armorLevel.N))
          {
            armorLevel = int.Parse(saveStateResponse.Item.armorLevel.N);
            PlayerPrefs.SetInt("armorLevel", armorLevel);
          }
          if (saveStateResponse.Item.coinMultLevel != null && !string.IsNullOrEmpty(saveStateResponse.Item.coinMultLevel.N))
          {
            coinMultLevel = int.Parse(saveStateResponse.Item.coinMultLevel.N);
            PlayerPrefs.SetInt("coinMultLevel", coinMultLevel);
          }
          if (saveStateResponse.Item.speedLevel != null && !string.IsNullOrEmpty(saveStateResponse.Item.speedLevel.N))
          {
            speedLevel = int.Parse(saveStateResponse.Item.speedLevel.N);
            PlayerPrefs.SetInt("speedLevel", speedLevel);
          }
          if (saveStateResponse.Item.clothingList != null && saveStateResponse.Item.clothingList.SS != null)
          {
            List<string> clothingList = new List<string>(saveStateResponse.Item.clothingList.SS);
            foreach (string id in PrefabFactory.Instance().ClothingIds())
            {
              if (!string.IsNullOrEmpty(id))
              {
                if (clothingList.Contains(id))
                  Clothing.UnlockId(id);
                else
                  Clothing.LockId(id);
              }
            }
          }
          if (saveStateResponse.Item.coins != null && !string.IsNullOrEmpty(saveStateResponse.Item.coins.N))
          {
            numCoins = int.Parse(saveStateResponse.Item.coins.N);
            PlayerPrefs.SetInt("numCoins", numCoins);
          }
          if (saveStateResponse.Item.gems != null && !string.IsNullOrEmpty(saveStateResponse.Item.gems.N))
          {
            numGems = int.Parse(saveStateResponse.Item.gems.N);
            PlayerPrefs.SetInt("numGems", numGems);
          }
          if (saveStateResponse.Item.xp != null && !string.IsNullOrEmpty(saveStateResponse.Item.xp.N))
          {
            int xp = int.Parse(saveStateResponse.Item.xp.N);
            PlayerPrefs.SetInt("highScore", xp);
          }

          if (saveStateResponse.Item.trophyUnlocked != null && !string.IsNullOrEmpty(saveStateResponse.Item.trophyUnlocked.N))
          {
            int trophyUnlocked = int.Parse(saveStateResponse.Item.trophyUnlocked.N);
            TrophiesManager.trophyUnlocked = trophyUnlocked;

            PlayerPrefs.SetInt("trophyUnlocked", trophyUnlocked);
          }

          CurrencyUI.Instance().UpdateUI();
          if (bestScoresUI.gameObject.activeSelf)
            bestScoresUI.OnEnable();

          SoundManager.PlaySound2D(GameSound.Menu_Results_Regular, 1);
          ShowCloudMessage(Localizer.String("gr_213"));
        }
        // No saved state found
        else
        {
          SoundManager.PlaySound2D(GameSound.Menu_Error, 1);
          ShowCloudMessage(Localizer.String("gr_214"));
        }
        return;
      }
    }
    SoundManager.PlaySound2D(GameSound.Menu_Error, 1);
    ShowCloudMessage(Localizer.String("gr_215"));
  }

  public static bool disableAr = false;
  public static Difficulty difficulty = Difficulty.MEDIUM;
  public static bool aimAssist = true;
  public static bool gameInvites = true;

  public static bool arMode = false;
  public static float arTwistAngle = 0;

  [SerializeField] private Material _arStencilMaterial;
  public static Material arStencilMaterial;

  [SerializeField] private GameObject arModeButton;

  public static float performanceRating;

  public static string defaultHeadId;

  private string[] defaultUnlockedShirtIds = new string[] { "clothing_shirt_001", "clothing_shirt_01" };
  private string[] defaultUnlockedPantIds = new string[] { "clothing_pants_00", "clothing_pants_01" };

  private string[] starterHeads = new string[] { "male_head_00", "male_head_01", "male_head_02", "male_head_03", "female_head_00", "female_head_01", "female_head_02", "female_head_03" };

  public static int numCoins;
  public static int numGems;
  public static int speedLevel;
  public static int armorLevel;
  public static int ammoLevel;
  public static int coinMultLevel;

  public static int matchesRun;

  public static int menuTutorialStatus;

  public static int[] levelXpSteps = new int[]
  {
    0,
    100,
    105,
    115,
    125,
    140,
    165,
    200,
    250,
    325,
    400,
    500,
    650,
    775,
    900,
    1200,
    1500,
    2000,
  };

  public static int[] levelXpTotals;

  public static int XpToLevel(int xp)
  {
    if (xp >= levelXpTotals[levelXpTotals.Length - 1])
    {
      return levelXpTotals.Length - 1 + (xp - levelXpTotals[levelXpTotals.Length - 1]) / levelXpSteps[levelXpSteps.Length - 1];
    }

    for (int i = 0; i < levelXpTotals.Length - 1; i++)
    {
      if (xp < levelXpTotals[i + 1])
      {
        return i;
      }
    }
    return 0;
  }

  public static int LevelToXp(int level)
  {
    if (level > levelXpTotals.Length - 1)
    {
      return levelXpTotals[levelXpTotals.Length - 1] + (level - (levelXpTotals.Length - 1)) * levelXpSteps[levelXpSteps.Length - 1];
    }
    return levelXpTotals[level];
  }

  public static float ProgressToNextLevelNormalized(int xp)
  {
    int level = XpToLevel(xp);
    int lxp = LevelToXp(level);
    int uxp = LevelToXp(level + 1);

    return Mathf.InverseLerp(lxp, uxp, xp);
  }

  private void Awake()
  {
    arStencilMaterial = _arStencilMaterial;
    aimAssist = PlayerPrefs.GetInt("aimAssist", 1) == 1;
    gameInvites = PlayerPrefs.GetInt("gameInvites", 1) == 1;

    levelXpTotals = new int[levelXpSteps.Length];
    int sum = 0;
    for (int i = 0; i < levelXpTotals.Length; i++)
    {
      sum += levelXpSteps[i];
      levelXpTotals[i] = sum;
    }

    Application.targetFrameRate = 60;

    // Make sure the gameobject is never destroyed
    DontDestroyOnLoad(gameObject);

    if (!PlayerPrefs.HasKey("defaultHeadId"))
    {
      defaultHeadId = starterHeads[UnityEngine.Random.Range(0, starterHeads.Length)];
      PlayerPrefs.SetString("defaultHeadId", defaultHeadId);
    }
    else
    {
      defaultHeadId = PlayerPrefs.GetString("defaultHeadId");
    }

    // Unlock all the default clothing items so they can be restored based on name id
    foreach (string defaultShirtId in defaultUnlockedShirtIds)
    {
      if (!PlayerPrefs.HasKey(defaultShirtId))
      {
        PlayerPrefs.SetInt(defaultShirtId, 1);
      }
    }

    foreach (string defaultPantId in defaultUnlockedPantIds)
    {
      if (!PlayerPrefs.HasKey(defaultPantId))
      {
        PlayerPrefs.SetInt(defaultPantId, 1);
      }
    }

    if (!PlayerPrefs.HasKey("hasBeenDressed"))
    {
      Clothing.SelectClothing(Clothing.Type.SHIRT, defaultUnlockedShirtIds[UnityEngine.Random.Range(0, defaultUnlockedShirtIds.Length)]);
      Clothing.SelectClothing(Clothing.Type.PANTS, defaultUnlockedPantIds[UnityEngine.Random.Range(0, defaultUnlockedPantIds.Length)]);

      PlayerPrefs.SetInt("hasBeenDressed", 1);
    }

    numCoins = PlayerPrefs.GetInt("numCoins", 40);
    numGems = PlayerPrefs.GetInt("numGems", 0);

    speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
    armorLevel = PlayerPrefs.GetInt("armorLevel", 0);
    ammoLevel = PlayerPrefs.GetInt("ammoLevel", 0);
    coinMultLevel = PlayerPrefs.GetInt("coinMultLevel", 0);

    if (speedLevel < 0)
    {
      speedLevel = 0;
    }
    else if (speedLevel > 5)
    {
      speedLevel = 5;
    }

    if (armorLevel < 0)
    {
      armorLevel = 0;
    }
    else if (armorLevel > 5)
    {
      armorLevel = 5;
    }

    if (ammoLevel < 0)
    {
      ammoLevel = 0;
    }
    else if (ammoLevel > 5)
    {
      ammoLevel = 5;
    }

    if (coinMultLevel < 0)
    {
      coinMultLevel = 0;
    }
    else if (coinMultLevel > 5)
    {
      coinMultLevel = 5;
    }

    matchesRun = PlayerPrefs.GetInt("matchesRun", 0);
    menuTutorialStatus = PlayerPrefs.GetInt("menuTutorialStatus", 0);

    int memory = Mathf.RoundToInt(Mathf.Lerp((float)SystemInfo.systemMemorySize, (float)SystemInfo.graphicsMemorySize, 0.4f));
    int cpu = SystemInfo.processorFrequency * SystemInfo.processorCount;
    performanceRating = Mathf.RoundToInt(Mathf.Lerp(memory, cpu, 0.7f));
  }

  public static bool ToggleInvites()
  {
    gameInvites = !gameInvites;
    PlayerPrefs.SetInt("gameInvites", gameInvites ? 1 : 0);
    return gameInvites;
  }

  public static bool ToggleAimAssist()
  {
    aimAssist = !aimAssist;
    PlayerPrefs.SetInt("aimAssist", aimAssist ? 1 : 0);
    return aimAssist;
  }

  public static void SetDoneTutorial()
  {
    PlayerPrefs.SetInt("didTutorial", 1);
  }

  public static bool HasDoneTutorial()
  {
    return PlayerPrefs.HasKey("didTutorial");
  }

  public static void IncrementMenuTutorialStatus()
  {
    menuTutorialStatus++;
    PlayerPrefs.SetInt("menuTutorialStatus", menuTutorialStatus);
  }

  void Start()
  {
    if (!PlayerPrefs.HasKey("playerName"))
    {
      PlayerPrefs.SetString("playerName", RandomName());
    }
    PhotonNetwork.playerName = PlayerPrefs.GetString("playerName");

    disableAr = true;
    DebugWindow.PrintMessage("NOT on iOS", Color.red);
    
    if (disableAr)
    {
      DebugWindow.PrintMessage("Disabling AR!", Color.red);
      Destroy(arModeButton.gameObject);
    }
    else
    {
      DebugWindow.PrintMessage("Allowing AR!", Color.green);
    }
    
    AppAdvisory.social.LeaderboardManager.LEADERBOARDID = "YOUR_LEADERBOARD_ID";
    PlayerPrefs.Save();

    if (!AppAdvisory.social.LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED)
    {
      AppAdvisory.social.LeaderboardManager.Init();
    }

    AppAdvisory.social.LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = true;
  }

  #region Game data

  public static void GetCoins(int num)
  {
    numCoins += num;
    PlayerPrefs.SetInt("numCoins", numCoins);
  }

  public static void GetGems(int num)
  {
    numGems += num;
    PlayerPrefs.SetInt("numGems", numGems);
  }

  public static void UpgradeSpeed()
  {
    speedLevel++;
    PlayerPrefs.SetInt("speedLevel", speedLevel);
  }

  public static void UpgradeArmor()
  {
    armorLevel++;
    PlayerPrefs.SetInt("armorLevel", armorLevel);
  }

  public static void UpgradeAmmo()
  {
    ammoLevel++;
    PlayerPrefs.SetInt("ammoLevel", ammoLevel);
  }

  public static void UpgradeCoinMult()
  {
    coinMultLevel++;
    PlayerPrefs.SetInt("coinMultLevel", coinMultLevel);
  }

  public static void IncrementMatchRun()
  {
    matchesRun++;
    PlayerPrefs.SetInt("matchesRun", matchesRun);
  }

  public static void Save()
  {
    PlayerPrefs.Save();
  }

  [Serializable]
  public class DBRestoreResponse
  {
    public ItemData Item;

    [Serializable]
    public class ItemData
    {
      public StringSet clothingList;
      public Integer ammoLevel;
      public Integer armorLevel;
      public Integer coinMultLevel;
      public Integer speedLevel;
      public Integer coins;
      public Integer gems;
      public Integer xp;
      public Integer trophyUnlocked;

      [Serializable]
      public class StringSet
      {
        public string[] SS;
      }
      [Serializable]
      public class Integer
      {
        public string N;
      }
    }
  }

  #endregion

  private void OnApplicationQuit()
  {
    Save();
  }

  private void OnApplicationFocus(bool hasFocus)
  {
    if (!hasFocus)
    {
      Save();
    }
  }

  private void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus)
    {
      Save();
    }
  }

  private void Update()
  {
    if (Input.GetKeyUp(KeyCode.Escape))
    {
      BackButton top = null;
      foreach (BackButton button in FindObjectsOfType<BackButton>())
      {
        if (button.gameObject.activeInHierarchy)
        {
          if (top == null || button.priority > top.priority)
          {
            top = button;
          }
        }
      }

      if (top != null)
      {
        top.Press();
      }
    }
  }

  public static string RandomName(bool bot = false)
  {
    if (bot)
    {
      int num = MatchManager.Instance().NumAiPlayers();
      return string.Format(Localizer.String("gr_169") + num.ToString("D2"));
    }
    return string.Format("{0} {1}", Localizer.String("gr_138"), UnityEngine.Random.Range(0, 1000).ToString("D3"));
  }
}
