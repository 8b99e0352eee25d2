/*
 * Main menu controller: on start it applies first-run defaults, starts the menu music and shows a
 * banner. Its button handlers load scenes, slide between the main and option panels, and toggle
 * music and sound while keeping the labels in step. Escape opens the exit popup.
 */
using UnityEngine;
using DG.Tweening;
using Rooster;

public class MenuManager : MonoBehaviour {
	private static MenuManager instance;

	public static MenuManager Instance {
		get {
			if(instance == null){
				instance = GameObject.FindObjectOfType<MenuManager>();
			}
			return instance;
		}
	}
	public UILabel txtMusic;
	public UILabel txtSound;
	public Transform gridMain;
	public Transform gridOption;

	public RoosterPopupExit popupExit;
	void Start()
	{
		// When IsFirst is false, this run counts as the first: stage 1 is set, music and sound are
		// turned on, and the flag is set so later starts skip this block.
		if(!GameSharePref.IsFirst)
		{
			GameSharePref.SetCurrentStage(1);
			SoundManager.Instance.MusicOn();
            SoundManager.Instance.SoundOn();
			GameSharePref.SetFirst();
		}
		Rooster.SoundManager.Instance.PlayMusic("rainforest");
		if (SoundManager.Instance.IsMusicOn) {
            txtMusic.text = "Music : On";
        } else {
            txtMusic.text = "Music : Off";
        }
        if (SoundManager.Instance.IsSoundOn) {
            txtSound.text = "Sound : On";
        } else {
            txtSound.text = "Sound : Off";
        }
        AdmobManager.Instance.ShowBanner();
	}

	#region Click Button

	public void OnClickPlay()
	{

	    Application.LoadLevel("MainGame");
	}

	public void OnClickOptions()
	{
		// Both grids move 500 units over 1 s, so the option panel slides in from the right as the
		// main panel leaves to the left.
		gridMain.DOLocalMoveX(-500, 1);
		gridOption.DOLocalMoveX(0, 1);
	}

	public void OnBackMain()
	{
		gridMain.DOLocalMoveX(0, 1);
		gridOption.DOLocalMoveX(500, 1);
	}

	public void OnClickMoreGame()
	{
        Application.LoadLevel("MoreGamePotrait");
    }

	public void OnClickMusic()
	{
		if(SoundManager.Instance.IsMusicOn)
		{
			SoundManager.Instance.MusicOff();
			txtMusic.text = "Music : Off";
		}
		else
		{
			
			SoundManager.Instance.MusicOn();
			txtMusic.text = "Music : On";
			// Turning music back on also restarts the menu track.
			SoundManager.Instance.PlayMusic("rainforest");
		}
	}

	public void OnClickSound()
	{
		if(SoundManager.Instance.IsSoundOn)
		{
			SoundManager.Instance.SoundOff();
			txtSound.text = "Sound : Off";
		}
		else
		{
			SoundManager.Instance.SoundOn();
			txtSound.text = "Sound : On";
		}
	}
	#endregion
	#region Update/Loop method

	void Update () {
		

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			popupExit.gameObject.SetActive(true);
			popupExit.Show();
		}
	}

	#endregion
	
}
