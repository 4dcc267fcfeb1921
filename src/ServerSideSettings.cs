/*
 * Holds game tuning values that are downloaded as JSON and kept in static fields for any code to
 * read. Awake creates a default Settings object and points both the general and the per-room
 * references at it. Start then forces a download; if the result parses, it replaces the general
 * settings and updates split play from the crossPlay flag. CurrentSettings picks the room copy
 * inside a Photon room and the general copy otherwise, and ParseRoomSettings installs a room copy
 * from JSON. FetchSettings limits non-forced downloads to one per five minutes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ServerSideSettings : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Set in Awake; Instance returns null before that runs.
    /// </summary>
    static ServerSideSettings _instance;

    #endregion


    #region serializable members

    [System.Serializable]
    public class Settings
    {
        #region SML stuff
        /// <summary>
        /// Pairs of a field name and a replacement token. ToJson swaps each field name for its
        /// token, and FromJson swaps each token back, walking the pairs in table order both ways.
        /// Fields not in the table, for example maxPlayers and crossPlay, keep their own names in
        /// the JSON.
        /// </summary>
        private static readonly string[][] obfuscators = {new string[]{"zoneDamages","inear"},new string[]{"zoneStartTimes","lswelo"},
				new string[]{"zoneShrinkTimes","lEre"},new string[]{"zoneRadii","dr"},new string[]{"onlineMatchmakingLength","luil"},new string[]{"offlineMatchmakingLength","nleim"},
				new string[]{"closeFullRooms","Vnm"},new string[]{"resurrect","rst"},new string[]{"safeResurrect","nce"},new string[]{"forceSpawns","iss"},
				new string[]{"safeForceSpawns","lung"},new string[]{"masterLootRecovery","lo"},new string[]{"otherLootRecovery","nm"},new string[]{"safeLootRecovery","Vng"},
				new string[]{"extra_numDrops","lren"},new string[]{"pa","uils"},new string[]{"closeOnResurrect","urtlk"},new string[]{"pistolDamageMultiplier","lwot"},
				new string[]{"smgDamageMultiplier","rifes"},new string[]{"shotgunDamageMultiplier","lemyk"},new string[]{"rifleDamageMultiplier","cfrul"},new string[]{"weaponDropRate","kenob"},
				new string[]{"clothingDropRate","lkern"},new string[]{"consumableDropRate","lwbar"},new string[]{"pistolDropRate","cenpt"},new string[]{"smgDropRate","rtp"},
				new string[]{"shotgunDropRate","binom"},new string[]{"rifleDropRate","chdom"},new string[]{"backpackDropRate","ktrur"},new string[]{"shoesDropRate","blqo"},
				new string[]{"beltDropRate","hwear"},new string[]{"legArmorDropRate","lurka"},new string[]{"maskDropRate","bwermn"},new string[]{"headArmorDropRate","lonin"},
				new string[]{"jacketDropRate","lelsg"},new string[]{"bodyArmorDropRate","laclr"},new string[]{"glovesDropRate","naon"},new string[]{"ammoDropRate","hntym"},
				new string[]{"healthDropRate","teivc"},new string[]{"grenadeDropRate","shram"},new string[]{"extra_weaponDropRate","lebal"},new string[]{"extra_clothingDropRate","rdrop"},
				new string[]{"extra_consumableDropRate","rktum"},new string[]{"extra_commonDropRate","lmur"},new string[]{"extra_uncommonDropRate","leioj"},new string[]{"extra_rareDropRate","lbink"},
				new string[]{"itemBlacklist","skiu"}
};
        #endregion


        // damage parameters
        public float pistolDamageMultiplier = 1.0f;
        public float smgDamageMultiplier = 1.0f;
        public float shotgunDamageMultiplier = 1.0f;
        public float rifleDamageMultiplier = 1.0f;

        // drop rates
        public float weaponDropRate = 2.2f;
        public float clothingDropRate = 3.0f;
        public float consumableDropRate = 2.0f;

        public float pistolDropRate = 0.7f;
        public float smgDropRate = 3.0f;
        public float shotgunDropRate = 2.0f;
        public float rifleDropRate = 1.0f;

        public float backpackDropRate = 1.2f;

        public float shoesDropRate = 0.22f;
        public float beltDropRate = 0.75f;
        public float legArmorDropRate = 0.75f;

        public float maskDropRate = 0.4f;
        public float headArmorDropRate = 0.4f;
        public float jacketDropRate = 0.5f;
        public float bodyArmorDropRate = 0.5f;
        public float glovesDropRate = 0.3f;

        public float ammoDropRate = 1.0f;
        public float healthDropRate = 2f;
        public float grenadeDropRate = 2.0f;

        // extra drop stuff
        public int extra_numDrops = 0;
        public float extra_weaponDropRate = 1.0f;
        public float extra_clothingDropRate = 3.0f;
        public float extra_consumableDropRate = 2.0f;
        public float extra_commonDropRate = 3.0f;
        public float extra_uncommonDropRate = 2.0f;
        public float extra_rareDropRate = 1.0f;

        // blacklisted item ids
        public string[] itemBlacklist = {};

        // zone parameters
        public float[] zoneDamages = { 0.01f, 0.018f, 0.025f, 0.04f, 0.08f, 0.12f, 0.2f };
        public float[] zoneStartTimes = { 30f, 20f, 20f, 30f, 45f, 45f };
        public float[] zoneShrinkTimes = { 30f, 25f, 20f, 15f, 10f };
        /// <summary>
        /// Evaluates to 120, 80, 60, 32, 12, 6, 3, 0; the four zone arrays hold 7, 6, 5 and 8
        /// entries respectively.
        /// </summary>
        public float[] zoneRadii = { 60 * 2, 40 * 2, 30 * 2, 16 * 2, 6 * 2, 3 * 2, 3f, 0 };


        // miscellaneous gameplay settings
        public float onlineMatchmakingLength = 20f;
        public float offlineMatchmakingLength = 8f;
        public int maxPlayers = 14;
        public int maxAiPlayers = 13;
        public bool doJoinPrompts = true;

        public bool sm = true;
        public bool sm2 = true;
        public bool closeFullRooms = true;

        public bool resurrect = true;
        public bool safeResurrect = true;
        public bool forceSpawns = true; // whether enforce specific spawn locations
        public bool safeForceSpawns = true;
        public bool masterLootRecovery = true;
        public bool otherLootRecovery = true;
        public bool safeLootRecovery = true;

        public bool pa;

        // scale of the amount players heal when they find health
        public float healAmount = 0.4f;
        public bool closeOnResurrect;

        // should we match only with people that have cross play enabled?
        public bool crossPlay = true;


        // serializers

        public string ToJson()
        {
            // The second argument requests indented output before the names are swapped.
            string result = JsonUtility.ToJson(this, true);
            foreach (string[] obf in obfuscators)
            {
            	result = result.Replace (obf [0], obf [1]);
            }
            return result;
        }

        public static Settings FromJson(string json)
        {
        	// Tokens are mapped back before parsing so that JsonUtility sees the real field names.
        	foreach (string[] obf in obfuscators)
        	{
        	  json = json.Replace( obf[1],obf[0]);
        	}
        	
            return JsonUtility.FromJson<Settings>(json);
        }

        //getters:
        public bool UsePopupAds()
        {
            return this.pa;
        }

        public bool UseStealthMode()
        {
            return this.sm2;
        }
    }

    #endregion


    #region hardcoded, non-synced members
    /// <summary>
    /// General settings: the defaults from Awake, or the last download that parsed.
    /// </summary>
    public static Settings settings;
    /// <summary>
    /// Starts as the same object as settings; only Awake and ParseRoomSettings assign it, and a
    /// download does not.
    /// </summary>
    public static Settings roomSettings;
    /// <summary>
    /// 300 seconds.
    /// </summary>
    const float fetchLimitSeconds = 5 * 60f;
    const string settingsUrl = "https://settings-host.example/GunsRoyale/settings.json";
    #endregion

    #region hardcoded stuff

    /// <summary>
    /// Time.time when the last download was started, not finished, so it is set even when that
    /// download later fails. Example: a fetch begun at 100 s blocks non-forced fetches until
    /// Time.time passes 400.
    /// </summary>
    float lastFetchTime = 0;

    #endregion

    #region singleton stuff

    public static ServerSideSettings Instance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
        settings = new Settings();
        roomSettings = settings;
        DontDestroyOnLoad(this.gameObject);
    }

    public static Settings CurrentSettings()
    {
        // A non-null room copy wins while in a room. Otherwise the general copy is used, and a
        // fresh default object is returned only when both statics are null, for instance before
        // Awake.
        if (PhotonNetwork.inRoom && roomSettings != null)
        {
            return roomSettings;
        }
        else if (settings != null)
        {
            return settings;
        }
        else
        {
            return new Settings();
        }
    }

    public static void ParseRoomSettings(string settingsJson)
    {
        Settings s = JsonUtility.FromJson<Settings>(settingsJson);
        if (s != null)
        {
            roomSettings = s;
        }
        else
        {
            roomSettings = settings; // default encountered, use general settings
        }
    }


    #endregion
    void Start()
    {
        FetchSettings(true);
    }

    public void FetchSettings(bool force = false)
    {
        // Non-forced calls are ignored until more than 300 s have passed since the last start.
        if (force || (Time.time > lastFetchTime + fetchLimitSeconds))
        {
            StartCoroutine(_fetchSettings());
            lastFetchTime = Time.time;
        }
    }
    IEnumerator _fetchSettings()
    {
        WWW www = new WWW(string.Format("{0}?t={1}", settingsUrl, Random.value)); // get a new copy each time
        Debug.LogFormat("\nFetching server side settings at '{0}'...\n", www.url);

        // Suspends the coroutine until the download completes.
        yield return www;

        // On an error the current settings stay as they were.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogFormat("\nSettings fetch failure: {0}\n", www.error);
            www.Dispose();
            yield break;
        }


        Settings fetchedSettings = Settings.FromJson(www.text);

        if (fetchedSettings != null)
        {
            settings = fetchedSettings;
            // Split play is turned on exactly when crossPlay is false.
            NetworkManagerTorrinex.Instance().SplitPlay(!settings.crossPlay); // update split mode
            Debug.LogFormat("\nFetched settings \n{0}\n", www.text);
        } else
        {
            Debug.LogFormat("\nFetched null settings!\n");
        }
        www.Dispose();
    }
}
