/*
 * Shows two logo screens for 1.5 seconds each, swapping their backgrounds and sprites, then hides
 * both and switches the app to the title state; the state hooks are empty.
 */
using UnityEngine;
using System.Collections;

public class LogoState : BaseState
{

    public GameObject [] bgObjects;
    public GameObject [] spriteObjects;

    IEnumerator Start() 
    {

        bgObjects[0].SetActive( true );
        spriteObjects[0].SetActive( true );
        
        // Start runs as a coroutine, so each wait pauses only this sequence, about 3 seconds in
        // all.
        yield return new WaitForSeconds( 1.5f );
        bgObjects[0].SetActive( false );

        bgObjects[1].SetActive( true );
        spriteObjects[0].SetActive( false );
        spriteObjects[1].SetActive( true );

        yield return new WaitForSeconds( 1.5f );
        
        bgObjects[1].SetActive( false );
        spriteObjects[1].SetActive( false );
        AppManager.instance.appState = APPSTATE.TITLE;
    }

    public override void InitState()
    {
        
    }
    public override void UpdateState()
    {
         
    }

    public override void ReleaseState()
   {
        
   }
}
