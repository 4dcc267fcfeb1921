using UnityEngine;

/// <summary>
/// Tracks trophy ranks reached from the saved high score; rank index -1 means none unlocked yet,
/// and the index is persisted in PlayerPrefs.
/// </summary>
public class TrophiesManager : MonoBehaviour
{

    [SerializeField]
    private int[] trophyScoreReq;

    public static int trophyUnlocked;

    public static TrophiesManager trophiesManager;

    public static TrophiesManager Instance()
    {
        return trophiesManager;
    }

    //returns true if the player has unlocked a new trophy
    public bool SubmitXP(int xp)
    {
        //no new unlocks if we've unlocked all trophies!
        if(trophyUnlocked >= trophyScoreReq.Length - 1)
        {
            return false;
        }

        bool trophyUnlock = false;
        //we continue to check for new trophies as long as we are getting new trophies
        for(int i = trophyUnlocked; i < trophyScoreReq.Length-1; i++)
        {
            // Entry i+1 is the requirement for the rank after i, so the loop stops one short of
            // the array end.
            if(PlayerPrefs.GetInt("highScore", 0) >= trophyScoreReq[i+1])
            {
                trophyUnlocked++;
                trophyUnlock = true;
                Save();
            }
        }

        return trophyUnlock;
    }

    // 0 for rank 1, 1 for rank 2 etc
    public int GetTargetXP(int forTrophyLevel)
    {
        // Out-of-range levels return -1 rather than throwing, so callers must check for it.
        if(forTrophyLevel < 0 || forTrophyLevel >= trophyScoreReq.Length)
        {
            return -1;
        }

        return trophyScoreReq[forTrophyLevel];
    }

    public int GetCurrentTargetXP()
    {
        // Targets the next rank; at the last rank this is past the array and yields -1.
        return GetTargetXP(trophyUnlocked + 1);
    }

    void Awake()
    {
        trophiesManager = this;
        // Defaults to -1 so that a first run has no rank unlocked.
        trophyUnlocked = PlayerPrefs.GetInt("trophyUnlocked", -1);
    }

    /// <summary>
    /// The parameter is true when the app is being paused, so this branch returns on pause and
    /// saves on resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        //we save on pausing!
        if (pauseStatus)
        {
            return;
        }
        else
        {
            Save();
        }
    }

    void OnApplicationQuit()
    {
        Save();
    }

    private void Save()
    {
        PlayerPrefs.SetInt("trophyUnlocked", trophyUnlocked);
        PlayerPrefs.Save();
    }
}
