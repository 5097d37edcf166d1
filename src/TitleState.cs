/*
 * Runs the title screen. On entry it resets three title images off screen and plays a chained
 * animation that slides the first in, scales the second up, then slides the third in; it also
 * hides the player, shows the start field and starts login and a banner ad. Each update shows a
 * linked-game image once it is ready, and the buttons move the app to the game or the character
 * shop or open the options panel.
 */
using UnityEngine;
using System.Collections;

public class TitleState : BaseState
{
    public Transform [] titleImages;
    public GameObject optionPanel; 
    public GameObject player;
    public Transform startField;
    public Transform magma;

	public override void InitState()
    {
        InitTitleImage();

        Hashtable hash = new Hashtable();
        hash.Add("delay", 0.3f);
        hash.Add("x", 0f);
        hash.Add("time", 0.5f);
        hash.Add("easetype", iTween.EaseType.easeOutExpo);
        hash.Add("oncomplete", "ScaleMe" );
        hash.Add("oncompletetarget", this.gameObject);
        // iTween's oncomplete callbacks drive the chain by naming ScaleMe, and then OutIn, as
        // strings on this object, so renaming those methods stops the chain.
        iTween.MoveTo( titleImages[0].gameObject, hash);

        player.SetActive(false);
        startField.gameObject.SetActive(true);
        magma.localPosition = new Vector3(0f, 0f, -15f);
        SoundManager.instance.PlaySFX(SFX.BUTTON);

        GoogleMobileAdsManager.instance.RequestSmartBanner();
    }

    public override void UpdateState()
    {
        if (AppManager.instance.newGameLinkImage.IsReady() == true)
        {
            AppManager.instance.newGameLinkImage.ActiveNewGameLink();
        }
    }

    public override void ReleaseState()
    {
        startField.gameObject.SetActive(false);
    }

    public void InitTitleImage()
    {
        // Images 0 and 2 start 1500 units left and right of centre and image 1 starts at zero
        // scale, so the tweens bring them to x 0 and full size.
        titleImages[0].localPosition = new Vector3(-1500f, 264f, 0f );
        titleImages[1].localScale = Vector3.zero;
        titleImages[2].localPosition = new Vector3( 1500f, -72f, 0f);

        titleImages[0].gameObject.SetActive(true);
        titleImages[1].gameObject.SetActive(true);
        titleImages[2].gameObject.SetActive(true);

        // Login itself returns early without network access or when the user is already signed in.
        GameServiceManager.instance.Login();
    }

     void ScaleMe()
    {
        Hashtable hash = new Hashtable();
        hash.Add("scale", Vector3.one );
        hash.Add("time", 0.5f);
        hash.Add("easetype", iTween.EaseType.easeOutElastic);
        hash.Add("oncomplete", "OutIn" );
        hash.Add("oncompletetarget", this.gameObject);
        hash.Add("islocal", true);
        
        iTween.ScaleTo( titleImages[1].gameObject, hash);

    }

    void OutIn()
    {
        Hashtable hash = new Hashtable();
        hash.Add("x", 0f);
        hash.Add("time", 0.5f);
        hash.Add("easetype", iTween.EaseType.easeOutExpo);

        iTween.MoveTo( titleImages[2].gameObject, hash);
    }

    public void PlayGame()
    {
        AppManager.instance.appState = APPSTATE.GAME;
        SoundManager.instance.PlaySFX(SFX.BUTTON);
    }

    public void CharacterShop()
    {
        AppManager.instance.appState = APPSTATE.CHARACTERSHOP;
        SoundManager.instance.PlaySFX(SFX.BUTTON);
    }

    public void ShowOptionPanel()
    {
        optionPanel.SetActive( true );
        SoundManager.instance.PlaySFX(SFX.BUTTON);
    }

}
