/*
 * Runs the app as a state machine over APPSTATE values, each mapped by its enum ordinal to a
 * BaseState in appStateObject and, where present, to a UI object in uiObject. Awake stores the
 * start state, initializes that state object and activates only its objects; every frame Update
 * forwards to the current state's UpdateState. Setting appState releases the old state, swaps
 * objects and initializes the new one. When enabled, the manager also downloads a short text file
 * that can switch on a new-game link popup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The ordinals index appStateObject and uiObject directly, so the enum order must match the array
/// order.
/// </summary>
public enum APPSTATE
{
    LOGO, TITLE, GAME, CHARACTERSHOP
}

public class AppManager : MonoBehaviour
{
    #region Attributes & Properties

    [Header("App Base Info     ==========================")]
    [SerializeField] APPSTATE _startAppState;

    // State Objects
    public BaseState[] appStateObject;
    public GameObject[] uiObject;

    BaseState _currentStateObj;
    
    [Space(10.0f)]
    [Header("App Current Info      ========================")] 
    [SerializeField] APPSTATE _appState;
    /// <summary>
    /// A real change calls ReleaseState on the old object before InitState on the new one, with
    /// activation toggled in between; assigning the current state only stores the value again.
    /// </summary>
    public APPSTATE appState
    {
        get
        {
            return _appState;
        }
        set
        {
            if (_appState != value)
            {
                _currentStateObj.ReleaseState();

                _appState = value;
                _currentStateObj = appStateObject[(int)value];
                
                UpdateStateObject();
                
                _currentStateObj.InitState();
            }
            else
            {
                _appState = value;
            }
        }
    }
    
    // Manager Objects
    public static AppManager instance { get; private set; }

    [Space(10.0f)]
    [Header("New Game Link")] 
    public UIDownloadTexture newGameLinkImage;
    /// <summary>
    /// Stays unset until the downloaded file's second line is read, and is emptied again when the
    /// popup closes.
    /// </summary>
    string _newGameLink;

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        // The field is set directly rather than through appState, because the setter would call
        // ReleaseState on a state object that has not been chosen yet.
        instance = this;

        _appState = _startAppState;
        
        ApplicationInit();
        
        UpdateStateObject();
    }

    void OnEnable()
    {
        StartCoroutine("LoadNewGameLinkImage");
    }

    void Update()
    {
        // For test
        if (Input.GetKeyDown(KeyCode.Alpha1))
            appState = APPSTATE.LOGO;

        if (Input.GetKeyDown(KeyCode.Alpha2))
            appState = APPSTATE.TITLE;

        if (Input.GetKeyDown(KeyCode.Alpha3))
            appState = APPSTATE.GAME;  
        
        _currentStateObj.UpdateState();
    }

    #endregion

    #region UITitleStateHandle

    void ApplicationInit()
    {
        _currentStateObj = appStateObject[(int)_appState];
        _currentStateObj.InitState();
    }

    /// <summary>
    /// Activates the object at the current state's index and deactivates all the others. uiObject
    /// may be shorter than appStateObject, and states past its end have no UI to toggle; with GAME
    /// (2) and three UI objects, only uiObject[2] stays on.
    /// </summary>
    void UpdateStateObject()
    {
        var s = (int)appState;
        for (var i = 0; i < appStateObject.Length; i++)
        {
            if (i != s)
            {
                appStateObject[i].gameObject.SetActive(false);

                if (uiObject.Length > i)
                {
                    uiObject[i].SetActive(false);
                }
            }
            else
            {
                appStateObject[i].gameObject.SetActive(true);

                if (uiObject.Length > i)
                {
                    uiObject[i].SetActive(true);
                }
            }
        }
    }

    #endregion


    #region Review

    public void ShowReview()
    {
        Application.OpenURL("market://details?id=com.samplestudio.SwipeMeOut");
        RecordManager.instance.WriteReview();
    }

    #endregion

    #region New Game Link

    public void OnClickNewGameLink()
    {
        SoundManager.instance.PlaySFX(SFX.BUTTON);

        Application.OpenURL(_newGameLink);
        OnCloseNewGameLink();
    }

    public void OnCloseNewGameLink()
    {
        SoundManager.instance.PlaySFX(SFX.BUTTON);

        newGameLinkImage.CloseNewGameLink();
        _newGameLink = string.Empty;
    }

    /// <summary>
    /// Reads the file as lines: a first line of "1" turns the popup on, the second line becomes the
    /// link opened on click, and an optional third line sets the image URL, otherwise the image
    /// reloads.
    /// </summary>
    IEnumerator LoadNewGameLinkImage()
    {
        var www = new WWW("http://promo-host.example/popup/swipemeout_01.txt");
        yield return www;

        if (string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty(www.text) == false)
        {
            // Splits on both CRLF and LF, so a file saved with either line ending gives the same
            // lines.
            var lines = www.text.Split(new string[]{"\r\n", "\n"}, System.StringSplitOptions.None);
            if (lines[0] == "1")
            {
                _newGameLink = lines[1];
                if (lines.Length > 2)
                {
                    newGameLinkImage.URL = lines[2];
                }
                else
                {
                    newGameLinkImage.Reload();
                }
            }
        }
    }

    #endregion
}
