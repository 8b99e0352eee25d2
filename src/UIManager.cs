/*
 * Runs the in-game UI: a stage popup that slides in and out, game-over and victory panels, and a
 * pause panel opened with Escape. The popup chains its tweens, and its callback fires only after
 * the hide tween finishes. Both end screens stop the spawner's coroutines, despawn every
 * Enemy-tagged object and show totalCoin. Settings sets time scale to 0 and remembers whether
 * UIRoot was visible, so No can restore it.
 */
using System;
using UnityEngine;
using Rooster;
using DG.Tweening;
using Random = UnityEngine.Random;

public class UIManager : MonoBehaviour
{
    static UIManager instance;
    public GameObject UIRoot;
    public UILabel txtLevel;
	public UILabel txtChild;
	public string[] descriptions;
    public Transform gameOver;
    public UILabel txtScore;
    public Transform victory;
    public UILabel txtScoreVictory;
    public GameObject setting;
    bool rootWasActive;
   
    /// <summary>
    /// The first UIManager found in the scene is cached here. If none exists the getter returns
    /// null and searches again on the next call.
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIManager>();
            }
            return instance;
        }
    }

    public void ShowLevelPopup(int level, Action callback)
    {
		UIRoot.SetActive (true);
        txtLevel.gameObject.SetActive(true);
        // The popup slides in for 1 s, holds for 1 s and slides out for 1 s, so the callback runs
        // about 3 s after this call. The text assigned below still shows, because the tween moves
        // on later frames.
        txtLevel.transform.DOLocalMoveY(0, 1.0f).OnComplete(delegate
        {
            DOTween.Sequence().AppendInterval(1.0f).AppendCallback(delegate
            {
                HideLevelPopup(callback);
            });
        });

		// The integer Random.Range excludes its maximum, so any index from 0 to Length-1 can be
		// chosen; descriptions must not be empty.
		string describe = descriptions [Random.Range (0, descriptions.Length)];
        txtLevel.text = "Stage "+ level;
		txtChild.text = describe;
    }

    public void HideLevelPopup(Action callback)
    {
        txtLevel.transform.DOLocalMoveY(695, 1.0f).OnComplete(delegate
        {
			UIRoot.SetActive (false);
            txtLevel.gameObject.SetActive(false);
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void ShowGameOver()
    {
        SoundManager.Instance.PlaySound("failure_tune");
        SpawnerManager.Instance.StopAllCoroutines();
        UIRoot.SetActive(true);
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");
        if(objs.Length > 0)
        {
            for (int i = 0; i < objs.Length; i++)
            {
                PoolUtils.Despawn(objs[i].transform);
            }
        }
        txtScore.text = "Total Score : " + GameManager.Instance.totalCoin;
        gameOver.transform.DOLocalMoveY(65, 1.0f).OnComplete(delegate{});
    }

    public void ShowVictory()
    {
        SoundManager.Instance.PlaySound("victory");
        // Only victory sets SpaceShip.stop; after game over the ship keeps firing.
        SpaceShip.stop = true;
        SpawnerManager.Instance.StopAllCoroutines();
        UIRoot.SetActive(true);
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Enemy");
        if(objs.Length > 0)
        {
            for(int i = 0; i < objs.Length; i++)
            {
                PoolUtils.Despawn(objs[i].transform);
            }
        }
        txtScoreVictory.text = "Total Score : " + GameManager.Instance.totalCoin;
        victory.transform.DOLocalMoveY(65, 1.0f).OnComplete(delegate { });
    }

    public void ShowSettings()
    {
        RoosterAdManager.Instance.PingServer();
        // Tweens that follow scaled time freeze as well, and both OnClickYes and OnClickNo set the
        // scale back to 1.
        Time.timeScale = 0 ;
        // The root state is recorded only when the panel is closed, so pressing Escape again does
        // not replace it with the forced-true value.
        if (!setting.activeSelf) rootWasActive = UIRoot.activeSelf;
        UIRoot.SetActive (true);
        setting.SetActive (true);
    }

    public void OnClickYes()
    {
		Time.timeScale = 1;
        Application.LoadLevel("MenuScene");
    }

    public void OnClickNo()
    {
        setting.SetActive(false);
        // Hides UIRoot again unless it was showing before settings opened, for example during the
        // stage popup.
        UIRoot.SetActive(rootWasActive);
        Time.timeScale = 1;
    }

	public void OnClickBack(){
		GooglePlus2x.showGooglePlus();
		Application.LoadLevel ("MenuScene");
	
	}

    void Update()
    {
        // On Android, Unity also reports the back button as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowSettings();
        }
    }
}
