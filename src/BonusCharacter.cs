/*
 * Runs a paid random character draw. TapToGetCharacter takes price coins and starts
 * OpenBoxProcess, which plays the box animation, picks a character weighted by
 * characterSpawnRatio, saves it and shows its tween and name. openBoxProcessFuncState is non-null
 * only while a draw runs: it blocks repeat taps, drives OpenBoxProgress and tells OnDisable to
 * refund. PlayButton then starts the game with the last drawn character.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class BonusCharacter : MonoBehaviour {
	public int price = 500;
	public Animation anim;
	public TweenScale[] charactersTween;

	public GameObject character;
	public CharacterShop shopMenu;
	public GameObject newObject;
	public GameObject newCharacterParticle;
	public GameObject titleBarObject;

	public UILabel nameLabel;

	public UILabel priceLabel;
	
	/// <summary>
	/// maximum spawn value.
	/// </summary>
	int maxSpawnValue;
	
	/// <summary>
	/// last spawned character.
	/// </summary>
	int lastCharacter;
	
	Coroutine openBoxProcessFuncState;
	
	/// <summary>
	/// character spawning ratio.
	/// </summary>
	public int[] characterSpawnRatio;
	
	/// <summary>
	/// coin object.
	/// </summary>
	public GameObject buttonCoin;

	void Start () {
		// The sum starts at index 2, as the loop in GetRandomCharacter does, so characters 0 and 1
		// are never drawn.
		for (int i = 2; i < characterSpawnRatio.Length; i++) {
			maxSpawnValue += characterSpawnRatio[i];
		}
	}

	void OnEnable () {
		anim.gameObject.SetActive(true);
		
		newObject.SetActive(false);
		titleBarObject.SetActive(false);
		newCharacterParticle.SetActive(false);
		priceLabel.text = price + ":c";
		
		UpdateCoinButton();
		// A draw cut short by disabling leaves this field set, so it is cleared here to let taps
		// start draws again.
		openBoxProcessFuncState = null;
	}

	public bool OpenBoxProgress () {
		return openBoxProcessFuncState != null;
	}

	void OnDisable () {
		// A draw cut short here gets no character, so its coins are given back.
		if (openBoxProcessFuncState != null) {
			RecordManager.instance.coin += price;
		}
		charactersTween[lastCharacter].gameObject.SetActive(false);
		character.SetActive(false);
	}
	
	public void TapToGetCharacter () {
		if (openBoxProcessFuncState != null)
			return;
			
		if (RecordManager.instance.coin >= price) {
			SoundManager.instance.PlaySFX(SFX.BUTTON);
			SoundManager.instance.PlaySFX(SFX.SLOTMACHINE);
			newObject.SetActive(false);
			newCharacterParticle.SetActive(false);
			titleBarObject.SetActive(false);
			character.SetActive(false);
			charactersTween[lastCharacter].gameObject.SetActive(false);
			anim.gameObject.SetActive(true);
			// Coins are taken before the animation plays. The UpdateCoinButton call after it hides
			// the coin button if the rest no longer covers price.
			RecordManager.instance.coin -= price;
			openBoxProcessFuncState = StartCoroutine (OpenBoxProcess());
			UpdateCoinButton();
		}

	}
	
	IEnumerator OpenBoxProcess () {
		anim.Stop();
		yield return new WaitForFixedUpdate();
		anim["Take 001"].speed = 1;
	    anim["Take 001"].time = 0;
	    anim.Play("Take 001");
	    while (anim.IsPlaying("Take 001")) {
	        yield return new WaitForEndOfFrame();
	    }
	
	    character.SetActive(true);
	    anim.gameObject.SetActive(false);
	    int randomCharacter = GetRandomCharacter();
	    // Ownership is checked before SaveCharacter below. In the other order the character would
	    // always count as owned and the new badge would never show.
	    if (!RecordManager.instance.HaveCharacter(randomCharacter)) {
	    	newObject.SetActive(true);	    	
	    }
	    newCharacterParticle.SetActive(true);
	    RecordManager.instance.SaveCharacter(randomCharacter);
	    shopMenu.UpdateCharacterMaterial(randomCharacter);
		titleBarObject.SetActive(true);
		nameLabel.text = shopMenu.names[randomCharacter];
		lastCharacter = randomCharacter;
		charactersTween[lastCharacter].gameObject.SetActive(true);
		charactersTween[lastCharacter].ResetToBeginning();
		charactersTween[lastCharacter].PlayForward();
		
		// Clearing this marks the draw as done: OpenBoxProgress returns false, taps are accepted
		// again and OnDisable gives no refund.
		openBoxProcessFuncState = null;
	}
	
	/// <summary>
	/// Gets the random character by Ratio.
	/// </summary>
	/// <returns>
	/// The random character.
	/// </returns>
	int GetRandomCharacter () {
		int totalCharacter = Player.instance.characters.Length;
		// Picks by running totals. With ratios 5, 3, 2 at indices 2 to 4, maxSpawnValue is 10. A
		// randomValue of 6 passes the total 5, stops at 8 and returns 3. Values 0–4 give 2, 5–7
		// give 3 and 8–9 give 4.
		int randomValue = Random.Range(0, maxSpawnValue);
		int randomCharacter = 0;
		int totalRatio = 0;
		for (int i = 2; i < characterSpawnRatio.Length; i++) {
			totalRatio += characterSpawnRatio[i];
			if (randomValue < totalRatio) {
				randomCharacter = i;
				break;
			}
		}
		// Returns 0 only if the loop never breaks, which cannot happen when the ratios sum to a
		// positive value.
		return randomCharacter;
	}
	
	void UpdateCoinButton () {
		if (RecordManager.instance.coin >= price) {
			buttonCoin.SetActive(true);
		} else {
			buttonCoin.SetActive(false);
		}
	}
	
	void Update () {
		if (UICamera.isOverUI) {
			return;
		}
	}
	
	public void ShowShareDialog () {
		ShareManager.instance.ShareDialogWithScreenShot();
	}

	public void PlayButton () {
		SoundManager.instance.PlaySFX(SFX.BUTTON);
		// lastCharacter stays 0 until a draw finishes.
		RecordManager.instance.characterIndex = lastCharacter;
		GameState.instance.InitState();
	}
}
