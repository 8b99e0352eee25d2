/*
 * A lazily found singleton keeps the coin total and life count for the game scene. It updates the
 * coin label and hides one life icon per lost life until game over.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using Rooster;

public class GameManager : MonoBehaviour {
	private static GameManager instance;

	public static GameManager Instance {
		get {
			if(instance == null){
				instance = GameObject.FindObjectOfType<GameManager>();
			}
			return instance;
		}
	}
    
	public tk2dCamera cameraGame;
	public tk2dTextMesh txtCoin;
	public List<GameObject> lifes;
	public int totalCoin { get; set;}
	public int totalLife { get; set;}
	
	void Awake () {
		txtCoin.text = "0";
        totalLife = 5;
        Rooster.SoundManager.Instance.PlayMusic("rainforest");
        AdmobManager.Instance.HideBanner();
        AdmobManager.Instance.RequestInterstitial();
	}

	public void UpdateCoin(int coin)
	{
		
		totalCoin += coin;
		txtCoin.text = totalCoin.ToString();

	}

	public void UpdateLife()
	{
		totalLife --;
		lifes[lifes.Count - 1].SetActive(false);
		// Keeping only the active icons makes the list's last entry the next icon to hide.
		lifes = lifes.Where(d=> d.activeSelf).ToList();
		if(totalLife <= 0)
		{
			UIManager.Instance.ShowGameOver();
		}
	}

	
}
