/*
 * Takes a screenshot into a stored texture and shares it through the native share sheet with a
 * fixed message and a store link built from the app's bundle identifier. Capture and sharing are
 * separate buttons, so a capture must finish before sharing has an image to send. Sharing results
 * are only logged.
 */
using UnityEngine;

using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class ShareManager : MonoBehaviour 
{

    public static ShareManager instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public string appAddress = "https://play.google.com/store/apps/details?id=";

    //====================================================================================================
    // Private Properties
    //====================================================================================================
    private Texture2D       _texture2D;

    public void TakeScreenShot()
    {
        // The capture runs as a coroutine and the texture is stored only in the callback, so
        // _texture2D is null until the first capture completes, and each later capture replaces
        // it.
        StartCoroutine(VoxelBusters.Utility.TextureExtensions.TakeScreenshot((Texture2D texture) => 
        {
            _texture2D = texture;
            Debug.Log("======== Success Take Shot === " + _texture2D  );
        }));
    }

    //====================================================================================================
    // Shows the sharing dialog with the taken screen shot.
    //====================================================================================================
    public void ShareDialogWithScreenShot()
	{
        // These options are left out of the share sheet.
        eShareOptions[] exclusion = new eShareOptions[] { eShareOptions.UNDEFINED, eShareOptions.TWITTER };
        // The link is appAddress followed directly by the bundle identifier.
        NPBinding.Sharing.ShareImage("What a great raider!", appAddress + PlayerSettings.GetBundleIdentifier(), _texture2D, exclusion, FinishedSharing);
	}


    void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished sharing =========================");
        Debug.Log("Share Result =========================== " + _result);
    }

	//====================================================================================================
	// C# UNITY
	//
	// Callback for OnGUI.
	//====================================================================================================
	void OnGUI()
	{
        //====================================================================================================
        // Button for taking screen shot.
        //====================================================================================================
        if (GUI.Button(new Rect(450, 10, 100, 100), "Take Screen Shot"))
		{
            // These buttons sit at x 450, to the right of the billing buttons, which end at x 430.
            TakeScreenShot();
		}
		//====================================================================================================
		// Button for sharing using native sharing dialog with screen shot as attachment
		//====================================================================================================
		if (GUI.Button(new Rect(450, 120, 100, 100), "Show Share Dialog"))
		{
            ShareDialogWithScreenShot();
		}
	}
}
