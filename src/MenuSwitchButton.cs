/*
 * Handles a button that changes menus in one of three ways. MP_JOIN plays the title sound and
 * joins a random game. With leaveMatch set, it tears down the current match, loads the "Empty"
 * scene and opens the target menu at the end of the frame. Otherwise it opens the target menu
 * directly.
 */
using UnityEngine;
using System.Collections;

public class MenuSwitchButton : MonoBehaviour
{
    [SerializeField]
    private MenuType menuType;

    [SerializeField]
    private bool leaveMatch = false;
    
    public void OnClick()
    {
        // MP_JOIN is tested first, so it ignores leaveMatch.
        if (menuType == MenuType.MP_JOIN)
        {
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
            NetworkManagerTorrinex.Instance().JoinRandomGame(false);
        }
        else if (leaveMatch)
        {
            UIManager.Instance().gameObject.SetActive(false);

            // Without a MatchManager, each NetworkedPlayer in the scene is destroyed directly
            // instead of through the manager's cleanup.
            MatchManager mm = MatchManager.Instance();
            if ( mm != null)
            {
                mm.CleanUp();
            }
            else
            {
                foreach(NetworkedPlayer player in FindObjectsOfType<NetworkedPlayer>())
                {
                    Destroy(player.gameObject);
                }
            }
            

            Camera c = GameCamera.Instance();
            if (c != null)
            {
                c.GetComponent<GameCamera>().TearDown();
            }

            Application.LoadLevel("Empty");

            // A highest-score snapshot is taken only when leaving to START.
            if (menuType == MenuType.START)
            {
                HighScoreSnapshot.Instance().MakeHighestSnapshot();
            }

            StartCoroutine(WaitThenOpenMenu(menuType));
        }
        else
        {
            MenusManager.Instance().OpenMenu(menuType);
        }
    }

    public void SwitchSound()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
    }

    private IEnumerator WaitThenOpenMenu(MenuType menuType)
    {
        yield return new WaitForEndOfFrame();

        MenusManager.Instance().OpenMenu(menuType);
    }
}
