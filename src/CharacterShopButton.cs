using UnityEngine;

public class CharacterShopButton : MonoBehaviour {
	/// <summary>
	/// The character button sprite.
	/// </summary>
	public UISprite characterButton;
	
	/// <summary>
	/// The delta time for blink.
	/// </summary>
	private float deltaTime = 0;
	
	/// <summary>
	/// The blink time.
	/// </summary>
	public float blinkTime = 0.3f;
	
	void Update () {
		deltaTime += Time.deltaTime;
		// Shows green for blinkTime, then red for blinkTime, then restarts. With 0.3 the cycle is
		// 0.6 s. The sprite stays unchanged on the reset frame.
		if (deltaTime < blinkTime) {
			characterButton.spriteName = "btn_circle_char_g";
		} else if (deltaTime < blinkTime*2f) {
			characterButton.spriteName = "btn_circle_char_r";
		} else {
			deltaTime = 0;
		}
	}
}
