/*
 * Runs one round of a tile-hopping game: swipe or arrow input moves the player, each successful
 * move scores a point and tweens the floors, the magma and the player one tile over, and the magma
 * then creeps toward the player until a collision or DeadMenuActive sets isDead. InitState must
 * run before play; it parks every pooled floor and picks the first next floor. Control then cycles
 * MoveOK, iTween's MoveComplete callback, GetNextFloorSet and MagmaProcess. nextSets,
 * nextSetsIndex, multiStart and multiProgress together track chains of floors laid out in a
 * straight line. Pause zeroes Time.timeScale, so the resume countdown runs on unscaled time, and
 * the result screen checks free-gift timers, ads and the best score.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UpdateState treats any value other than PLAY as blocking, so the RESUME_ING countdown also
/// ignores movement input.
/// </summary>
public enum PAUSESTATE
{
  PLAY, PAUSE, RESUME_ING
}

/// <summary>
/// Game status
/// Game state control code consists of this code and Update
/// Name the function as an event keyword for each state to be easily distinguishable.
/// </summary>
public class GameState : BaseState
{
  // Define singleton
  public static GameState instance { get; private set; }	
	
	public Player player;
  private bool _isDead;
	public Material doorOpenEffectMat;
	
	/// <summary>
	/// Round-robin cursor into normalFloorSet, wrapped by modulo in GetNextFloorSet.
	/// </summary>
	private int normalFloorIndex;
	/// <summary>
	/// Position in nextSets of the next chain floor to hand out. MoveOK sets it to 1 when a chain
	/// starts and MoveCompleteForMulti resets it to 1.
	/// </summary>
	private int nextSetsIndex;
	/// <summary>
	/// Set when GetNextFloorSet returns a chain member, and cleared when it returns a normal floor.
	/// It blocks choosing a multi start floor directly after a chain floor.
	/// </summary>
	private bool lastFloorIsMulti;
	
	/// <summary>
	/// Pool filled through AddFloorSet. InitState parks and deactivates every entry.
	/// </summary>
	private List<FloorSet> listFloorSet = new List<FloorSet>();
	
	/// <summary>
	/// True from a Fire1 press until one swipe direction has been recognized, so one drag gives at
	/// most one move.
	/// </summary>
	public bool inputProcess;
	private Vector3 firstPos = Vector3.zero;
	/// <summary>
	/// Swipe threshold in the screen units of Input.mousePosition.
	/// </summary>
	public float inputLength = 5;
	
	// Normal Single Tile
	public FloorSet[] normalFloorSet;
	
	// Multi Start Tile
  public FloorSet[] upFloorSet;
  public FloorSet[] downFloorSet;
  public FloorSet[] leftFloorSet;
  public FloorSet[] rightFloorSet;
  
  public FloorSet centerObj;
  public FloorSet nextObj;
  public FloorSet startObj;
  
  /// <summary>
  /// Direction a single floor may not open its exit toward. MoveOK sets it to the opposite of the
  /// exit it just opened.
  /// </summary>
  public MOVEWAY neverOpenWay = MOVEWAY.DOWN;
  
  public GameObject coinObject;
	public Coin coinComponent;
  
  /// <summary>
  /// Chain floors currently laid out in a line. Element 0 is handled apart from the rest when the
  /// chain starts.
  /// </summary>
  public List<FloorSet> nextSets = new List<FloorSet>();
  
  private PAUSESTATE pauseState = PAUSESTATE.PLAY;
  [Header("UI Object")]
  public GameObject gameMenuObject;
  public GameObject pauseObject;
  public GameObject pauseButtonsObject;
  
  public GameObject pauseBG;
  public UISprite resumeCountObj;
  public UISprite resumeGoObj;
  
  public GameObject resultObject;
  public BonusCharacter bonusCharacterObject;
  public GameObject freeGiftObject;
  public GameObject characterPanel;
  
  public GameObject[] charactersResult;
  private GameObject lastPlayedCharacter;
  
  public GameObject winAprizeMenu;
  public GameObject earnCoinMenu;
  public GameObject rateUsMenu;
  
  public GameObject freeGiftMenu;
  public GameObject freeGiftWaitMenu;
  public UILabel freeGiftLabel;
  
  public GameObject bestScoreObject;
  
  public Transform magma;
  private float coinSpawnLastTime;
  /// <summary>
  /// Moves made since the coin was last shown. The coin appears once this exceeds 5 and the coin is
  /// inactive.
  /// </summary>
  private int currentPlayCoinNeverShowCount;
  
  /// <summary>
  /// Magma speeds in units per second, indexed by magmaStep (0 to 4). The multi table is used while
  /// inside a chain.
  /// </summary>
  private float[] magmaSpeedDB = new float[]{2.5f, 2.7f, 2.9f, 3.0f, 3.1f};
  public float magmaSpeed = 5;
  private float[] magmaSpeedMultiDB = new float[]{3.1f, 3.3f, 3.5f, 3.7f, 3.8f};
  public float magmaSpeedMulti = 5;
  private int magmaStep = 0;
  
  private bool beforeLastObject = false;
  /// <summary>
  /// True on the move that enters the first floor of a chain. It keeps the normal magma delay and
  /// speed for that move.
  /// </summary>
  private bool multiStart = false;
  public bool multiProgress = false;
  
  /// <summary>
  /// Minutes to wait between free gifts, indexed by RecordManager.freeGiftIndex and clamped to the
  /// last entry (360).
  /// </summary>
  private int[] freeGiftGap = new int[]{0, 3, 6, 30, 60, 180, 360};
  
  /// <summary>
  /// GoToTitle shows an interstitial when this reaches deadAdsMaxCount, so with a max of 3 the ad
  /// shows on every fourth call.
  /// </summary>
  private int deadAdsCheckCount = 0;
  private int deadAdsMaxCount = 3;
  
  // for ios
  public string unityAdsKey = string.Empty;
	
	/// <summary>
	/// Handle for the running MagmaProcess, so MoveComplete can stop it before starting a fresh
	/// one.
	/// </summary>
	private Coroutine magmaProcess;
  
  public GameObject resultCharacterPanel;
  
  public int movieAdsBonus = 30;
  
  /// <summary>
  /// Awake this instance.
  /// </summary>
  void Awake()
  {
		// MagmaProcess reads isDead through this static instance, so it must be set before any
		// move happens.
		instance = this;
		
		UnityEngine.Advertisements.Advertisement.Initialize(unityAdsKey, false);
  }
	
	public bool isDead
	{
		get
		{
			return _isDead;
		}
		set
		{
			_isDead = value;
		}
	}
	
	/// <summary>
	/// The start floor is never pooled, so InitState cannot park it. Duplicates are ignored, and
	/// each new entry is hidden at once.
	/// </summary>
	public void AddFloorSet(FloorSet data)
	{
		if( data == startObj )
		{
			return;	
		}
		if( !listFloorSet.Contains(data) )
		{
			listFloorSet.Add(data);
			data.gameObject.SetActive(false);
		}
	}
	
	void OnEnable()
	{
		StartCoroutine(DoorOpenEffect());	
	}
	
	/// <summary>
	/// Pulses the door material tint forever while enabled. It starts at 1, falls to 0.4 in about
	/// 0.6 s, then climbs to 0.8 in about 0.4 s and repeats. Because it uses scaled deltaTime, the
	/// pulse freezes while the game is paused.
	/// </summary>
	IEnumerator DoorOpenEffect()
	{
		Color baseColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
		float value = 1;
		float alphaSpeed = 1;
		
		while( true )
		{
			while( value > 0.4f )
			{
				doorOpenEffectMat.SetColor("_TintColor", baseColor * value);
				value -= alphaSpeed * Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			while( value < 0.8f )
			{
				doorOpenEffectMat.SetColor("_TintColor", baseColor * value);
				value += alphaSpeed * Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
		}
	}
  
  /// <summary>
  /// Sets the initial state.
  /// </summary>
  public override void InitState()
  {
    // Initialize game state
		
		pauseState = PAUSESTATE.PLAY;
		// PauseGame leaves timeScale at 0, so a restart from the pause or result flow must restore
		// it.
		Time.timeScale = 1;
		pauseObject.SetActive(false);
		// Request ads
		GoogleMobileAdsManager.instance.RequestInterstitial();
		
		coinObject.SetActive(false);
		
    // Magma Reset
		RecordManager.instance.score = 0;
		// Parks the magma far below the play area until MoveComplete first starts MagmaProcess.
		magma.position = Vector3.down * 1000;
		
		// Floor Reset
    neverOpenWay = MOVEWAY.DOWN;
    
    // Every pooled floor is moved out of view and deactivated. GetNextFloorSet reactivates only
    // the floors it hands out.
    for( int i = 0 ; i < listFloorSet.Count ; i++ )
    {
      listFloorSet[i].transform.position = Vector3.down * 100;
      listFloorSet[i].gameObject.SetActive(false);
    }
    // Clear nextSets
    nextSets.Clear();
    
    // Set static floor set and floor set
    centerObj = startObj;
    // The start floor sits at the origin, where the centre floor always lives between moves.
    centerObj.transform.localPosition = Vector3.zero;
    
		// Get floor set data
    nextObj = GetNextFloorSet(true);
		
    // Setting the floor wide Open
    centerObj.FirstMap();
    
		// Player push
		player.gameObject.SetActive(true);
		player.Init();
    
    // Clearing isDead re-enables UpdateState input and lets a new MagmaProcess loop run.
    isDead = false;
		
		// Besides hiding the result panel, ResultUiOnOff refreshes the character preview, runs the
		// best-score check, saves data and hides gameMenuObject. That is why the menu is re-shown
		// right after it.
		ResultUiOnOff(false);
		
		gameMenuObject.SetActive(true);
		
		if( AppManager.instance.newGameLinkImage.IsReady() )
		{
			AppManager.instance.newGameLinkImage.ActiveNewGameLink();	
		}
  }
  
  /// <summary>
  /// Picks the next floor in three tiers, unless forceNormal skips the first two. First comes the
  /// next member of a pending chain. Next, if the last floor was not a chain member, an 8 in 10
  /// chance (Random.Range(0,10) gives 0 to 9, and 0 to 7 pass) of a multi start floor matching
  /// centerObj's open way. Otherwise the next normal floor in round-robin order. An open way that
  /// matches none of the four arrays falls through to a normal floor.
  /// </summary>
  private FloorSet GetNextFloorSet(bool forceNormal)
  {
    FloorSet retObj = null;
		
		if( !forceNormal )
		{			
			if( nextSets.Count > 0 && nextSetsIndex < nextSets.Count )
			{
				retObj = nextSets[nextSetsIndex];
				// Advancing the cursor here means the next call hands out the following chain
				// floor.
				nextSetsIndex++;
				
				retObj.gameObject.SetActive(true);
				
				lastFloorIsMulti = true;
				return retObj;
			}
			
			if( !lastFloorIsMulti && UnityEngine.Random.Range(0, 10) < 8 )
			{
				if( centerObj._openWay == MOVEWAY.UP )
				{
					retObj = upFloorSet[UnityEngine.Random.Range(0, upFloorSet.Length)];
				}
				else if( centerObj._openWay == MOVEWAY.DOWN )
				{
					retObj = downFloorSet[UnityEngine.Random.Range(0, downFloorSet.Length)];
				}
				else if( centerObj._openWay == MOVEWAY.LEFT )
				{
					retObj = leftFloorSet[UnityEngine.Random.Range(0, leftFloorSet.Length)];
				}
				else if( centerObj._openWay == MOVEWAY.RIGHT )
				{
					retObj = rightFloorSet[UnityEngine.Random.Range(0, rightFloorSet.Length)];
				}
				
				if( retObj != null )
				{
					// A multi start floor is returned without being activated; MoveOK activates
					// nextObj before using it.
					return retObj;
				}
			}
		}
    
		lastFloorIsMulti = false;
    retObj = normalFloorSet[normalFloorIndex];
    normalFloorIndex++;
    // Wraps the cursor. With three normal floors, index 2 becomes 3 and then 0.
    normalFloorIndex %= normalFloorSet.Length;
    retObj.gameObject.SetActive(true);
    
    return retObj;
  }
  
  /// <summary>
  /// Updates the state.
  /// Game control function at each frame
  /// </summary>
  public override void UpdateState()
  {
    // After death only Escape is handled. It closes the bonus character panel first, otherwise it
    // returns to the title unless the free gift panel is open.
    if( isDead )
    {
      if( Input.GetKeyDown(KeyCode.Escape) )
      {
				if( bonusCharacterObject.gameObject.activeSelf )
				{
					HideFreeCharacter();
				}
				else if( !freeGiftObject.activeSelf )
				{
          GoToTitle();
				}
      }
      return;
    }
    
		// Exception handling in UI state during gameplay
    if( UICamera.isOverUI )
    { 
      return;
    }
		
    // While paused or counting down, Escape calls HidePauseUI, which only resumes from PAUSE.
    if( pauseState != PAUSESTATE.PLAY )
    {
      if( Input.GetKeyDown(KeyCode.Escape) )
      {
        HidePauseUI();
      }
      return;
    }
    // Execute Paused when playing with ESC key
    if( Input.GetKeyDown(KeyCode.Escape) )
    {
      PauseGame();
    }
    
		// Test Controller with down, up, left, right keyboard key
    if( Input.GetKeyDown(KeyCode.DownArrow) )
    {
      player.MoveWay(MOVEWAY.DOWN);
    }
    if( Input.GetKeyDown(KeyCode.UpArrow) )
    {
      player.MoveWay(MOVEWAY.UP);
    }
    if( Input.GetKeyDown(KeyCode.LeftArrow) )
    {
      player.MoveWay(MOVEWAY.LEFT);
    }
    if( Input.GetKeyDown(KeyCode.RightArrow) )
    {
      player.MoveWay(MOVEWAY.RIGHT);
    }
    
		// Game control is blocked on the UI by UICamera.isOverUI.
		// You can play controls when you click on a specific UI (button)
		
    if( Input.GetButtonDown("Fire1") )
    {
      // The press point is the swipe origin. Each new press replaces it, even if an earlier drag
      // never reached the threshold.
      firstPos = Input.mousePosition;      
      inputProcess = true;
    }
    if( !inputProcess )
    {
      return;
    }
    if( Input.GetButton("Fire1") )
    {
      Vector3 vect = Input.mousePosition - firstPos;
      // Drags shorter than inputLength keep waiting on later frames while the button is held.
      if( vect.magnitude < inputLength )
      {
        return;   
      }
      // Cleared before moving so the same drag cannot trigger a second move.
      inputProcess = false;
      // The larger axis decides the direction. A drag of (30, -10) gives RIGHT, and (10, -30)
      // gives DOWN. Equal magnitudes go to the vertical branch.
      if( Mathf.Abs(vect.x) > Mathf.Abs(vect.y) )
      {
        if( vect.x > 0 )
        {
          player.MoveWay(MOVEWAY.RIGHT);
        }else
        {
          player.MoveWay(MOVEWAY.LEFT);
        }
      }else
      {
        if( vect.y > 0 )
        {
          player.MoveWay(MOVEWAY.UP);
        }else
        {
          player.MoveWay(MOVEWAY.DOWN);
        }
      }
    }
  }
	
	/// <summary>
	/// Execute state exit event
	/// </summary>
	public override void ReleaseState()
	{
	
	}
  
  /// <summary>
  /// MOVE OK Events to handle player character next floor event.
  /// Moved to starting next floor event event if player character is running correctly
  /// </summary>
  public void MoveOK()
  {
    // The score rises before the magma restarts, and MagmaProcess reads it to choose the speed
    // step.
    RecordManager.instance.score++;
    
    player.HideCharacter();
    
    // There are four separate tables because each target gets a different coordinate. All of them
    // use player.moveTime so they finish together. Only playerMove calls MoveComplete.
    Hashtable centerMove = new Hashtable();
    centerMove.Add("time", player.moveTime);
    centerMove.Add("easetype", iTween.EaseType.easeOutQuad);
    centerMove.Add("islocal", true);
    Hashtable magmaMove = new Hashtable();
    magmaMove.Add("time", player.moveTime);
    magmaMove.Add("easetype", iTween.EaseType.easeOutQuad);
    magmaMove.Add("islocal", true);
    Hashtable nextMove = new Hashtable();
    nextMove.Add("time", player.moveTime);
    nextMove.Add("easetype", iTween.EaseType.easeOutQuad);
    nextMove.Add("islocal", true);
    Hashtable playerMove = new Hashtable();
    playerMove.Add("time", player.moveTime);
    playerMove.Add("easetype", iTween.EaseType.easeOutQuad);
    playerMove.Add("islocal", true);
    playerMove.Add("oncomplete", "MoveComplete");
    playerMove.Add("oncompletetarget", gameObject);
    
    Vector3 playerPos = player.transform.localPosition;
    Vector3 floorPos = centerObj.transform.localPosition;
    
    // Tile pitch is 8 units. For UP, the centre floor slides to z -8, the next floor is placed at
    // z 8 and slides to 0, and the player goes to local z -2.88. The magma moves 8 units, or 6
    // inside a chain.
    if( player.lastMoveWay == MOVEWAY.UP )
    {
      centerMove.Add("z", -8f);
      nextMove.Add("z", 0f);
			playerMove.Add("z", -2.88f);
      if( !multiProgress )
      {
        magmaMove.Add("z", -8f);
      }else
      {
        magmaMove.Add("z", -6f);
      }
      
      floorPos.z = 8;
    }else if( player.lastMoveWay == MOVEWAY.DOWN )
    {
      centerMove.Add("z", 8f);
      nextMove.Add("z", 0f);
			playerMove.Add("z", 2.88f);
      if( !multiProgress )
      {
        magmaMove.Add("z", 8f);
      }else
      {
        magmaMove.Add("z", 6f);
      }
      
      floorPos.z = -8;
    }else if( player.lastMoveWay == MOVEWAY.RIGHT )
    {
      centerMove.Add("x", -8f);
      nextMove.Add("x", 0f);
			playerMove.Add("x", -2.88f);
      if( !multiProgress )
      {
        magmaMove.Add("x", -8f);
      }else
      {
        magmaMove.Add("x", -6f);
      }
      
      floorPos.x = 8;
    }else if( player.lastMoveWay == MOVEWAY.LEFT )
    {
      centerMove.Add("x", 8f);
      nextMove.Add("x", 0f);
			playerMove.Add("x", 2.88f);
      if( !multiProgress )
      {
        magmaMove.Add("x", 8f);
      }else
      {
        magmaMove.Add("x", 6f);
      }
      
      floorPos.x = -8;
    }
    
    // Records whether the incoming floor is single before the move tweens start.
    beforeLastObject = nextObj.single;
    nextObj.transform.localPosition = floorPos;
    // The centre floor's walls are hidden before it slides away.
    centerObj.HideWall();
    
    iTween.MoveTo(centerObj.gameObject, centerMove);
    iTween.MoveTo(magma.gameObject, magmaMove);
    iTween.MoveTo(nextObj.gameObject, nextMove);
    
    // The coin rides the next floor's tween table, so it arrives together with the next floor.
    if( currentPlayCoinNeverShowCount > 5 &&  !coinObject.activeSelf)
    {
      currentPlayCoinNeverShowCount = 0;
      coinObject.SetActive(true);
      iTween.MoveTo(coinObject.gameObject, nextMove);
    }else
    {
      currentPlayCoinNeverShowCount++;
    }
    
    // The player's tween is started last. Its completion runs MoveComplete, which turns the next
    // floor into the centre floor.
    iTween.MoveTo(player.gameObject, playerMove);
    
    nextObj.gameObject.SetActive(true);
    
		// Entering a single floor ends any chain state and opens one random exit. Up to four
		// random draws are tried, and draws equal to neverOpenWay are skipped. If all four draws
		// hit neverOpenWay, no exit is opened on this call. After opening UP, for example,
		// neverOpenWay becomes DOWN.
		if( nextObj.single )
    {
      multiProgress = false;
      multiStart = false;
      
      for( int i = 0 ; i < 4 ; i++ )
      {
        MOVEWAY progress = (MOVEWAY)UnityEngine.Random.Range(0, 4);
        if( progress == neverOpenWay )
        { 
          continue;
        }
        nextObj.OpenWay(progress);
        if( progress == MOVEWAY.UP )
        {
          neverOpenWay = MOVEWAY.DOWN;
        }else if( progress == MOVEWAY.DOWN )
        {
          neverOpenWay = MOVEWAY.UP;
        }else if( progress == MOVEWAY.LEFT )
        {
          neverOpenWay = MOVEWAY.RIGHT;
        }else if( progress == MOVEWAY.RIGHT )
        {
          neverOpenWay = MOVEWAY.LEFT;
        }
        break;
      }
			
			// Leaving a chain onto a single floor: the cursor advances and the remaining chain
			// floors shift one tile back along centerObj's direction. The tween of element 0 calls
			// MoveCompleteForMulti to tear the chain down.
			if( nextSets.Count > 0 )
			{
				Hashtable chainMove = new Hashtable();
				chainMove.Add("time", player.moveTime);
				chainMove.Add("easetype", iTween.EaseType.easeOutQuad);
				chainMove.Add("islocal", true);
				
				nextSetsIndex++;
				
				for( int i = 0 ; i < nextSets.Count ; i++ )
				{
					nextSets[i].gameObject.SetActive(true);
					
					if( centerObj.floorSet == FLOORSET.UP )
					{
						// With nextSetsIndex 3, element 4 is placed at 8*(4+2-3) = 24 and tweened
						// to 8*(4+1-3) = 16, one tile nearer.
						nextSets[i].transform.position = new Vector3(0, 0, 8f*(i+2-nextSetsIndex));
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("z");
						chainMove.Add("z", 8f*(i+1-nextSetsIndex));
					}else if( centerObj.floorSet == FLOORSET.DOWN )
					{
						nextSets[i].transform.position = new Vector3(0, 0, -8f*(i+2-nextSetsIndex));
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("z");
						chainMove.Add("z", -8f*(i+1-nextSetsIndex));
					}else if( centerObj.floorSet == FLOORSET.LEFT )
					{
						nextSets[i].transform.position = new Vector3(-8f*(i+2-nextSetsIndex), 0, 0);
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("x");
						chainMove.Add("x", -8f*(i+1-nextSetsIndex));
					}else if( centerObj.floorSet == FLOORSET.RIGHT )
					{
						nextSets[i].transform.position = new Vector3(8f*(i+2-nextSetsIndex), 0, 0);
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("x");
						chainMove.Add("x", 8f*(i+1-nextSetsIndex));
					}
					
					// Only element 0 carries the completion callback, so teardown runs once per
					// chain.
					if( i == 0 )
					{
						chainMove.Add("oncomplete", "MoveCompleteForMulti");
            chainMove.Add("oncompletetarget", gameObject);
					}else
					{
						chainMove.Remove("oncomplete");
					}
					
					iTween.MoveTo(nextSets[i].gameObject, chainMove);
				}
			}
    }else if( nextObj.nextSet.Length > 0 )
    {
      multiStart = true;
      nextSetsIndex = 1;
      nextSets.Clear();
      
      nextSets.Add(nextObj.nextSet[0]);
      
      Hashtable chainMove = new Hashtable();
      chainMove.Add("time", player.moveTime);
      chainMove.Add("easetype", iTween.EaseType.easeOutQuad);
      chainMove.Add("islocal", true);
      
      for( int i = 1 ; i < nextObj.nextSet.Length ; i++ )
      {
        nextSets.Add(nextObj.nextSet[i]);
        if( nextObj.floorSet == FLOORSET.UP )
        {
          nextSets[i].transform.position = new Vector3(0, 0, 8f*(i+2-nextSetsIndex));
          chainMove.Remove("z");
          chainMove.Add("z", 8f*(i+1-nextSetsIndex));
        }else if( nextObj.floorSet == FLOORSET.DOWN )
        {
          nextSets[i].transform.position = new Vector3(0, 0, -8f*(i+2-nextSetsIndex));
          chainMove.Remove("z");
          chainMove.Add("z", -8f*(i+1-nextSetsIndex));
        }else if( nextObj.floorSet == FLOORSET.LEFT )
        {
          nextSets[i].transform.position = new Vector3(-8f*(i+2-nextSetsIndex), 0, 0);
          chainMove.Remove("x");
          chainMove.Add("x", -8f*(i+1-nextSetsIndex));
        }else if( nextObj.floorSet == FLOORSET.RIGHT )
        {
          nextSets[i].transform.position = new Vector3(8f*(i+2-nextSetsIndex), 0, 0);
          chainMove.Remove("x");
          chainMove.Add("x", 8f*(i+1-nextSetsIndex));
        }
        
        iTween.MoveTo(nextSets[i].gameObject, chainMove);
      }
      
      // Every chain floor is activated and its traps reset before play reaches it.
      for( int i = 0 ; i < nextSets.Count ; i++ )
      {
        nextSets[i].gameObject.SetActive(true);
        nextSets[i].InitTraps();
      }
      
      // The far end of the chain gets its wall restored so the line is closed.
      nextSets[nextSets.Count-1].RepairWallForMulti();
    
      multiProgress = true;
    }else
    {
			if( nextSets.Count > 0 )
			{
				multiStart = false;
				Hashtable chainMove = new Hashtable();
				chainMove.Add("time", player.moveTime);
				chainMove.Add("easetype", iTween.EaseType.easeOutQuad);
				chainMove.Add("islocal", true);
				
				for( int i = 0 ; i < nextSets.Count ; i++ )
				{
					if( nextObj.floorSet == FLOORSET.UP )
					{
						nextSets[i].transform.position = new Vector3(0, 0, 8f*(i+2-nextSetsIndex));
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("z");
						chainMove.Add("z", 8f*(i+1-nextSetsIndex));
					}else if( nextObj.floorSet == FLOORSET.DOWN )
					{
						nextSets[i].transform.position = new Vector3(0, 0, -8f*(i+2-nextSetsIndex));
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("z");
						chainMove.Add("z", -8f*(i+1-nextSetsIndex));
					}else if( nextObj.floorSet == FLOORSET.LEFT )
					{
						nextSets[i].transform.position = new Vector3(-8f*(i+2-nextSetsIndex), 0, 0);
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("x");
						chainMove.Add("x", -8f*(i+1-nextSetsIndex));
					}else if( nextObj.floorSet == FLOORSET.RIGHT )
					{
						nextSets[i].transform.position = new Vector3(8f*(i+2-nextSetsIndex), 0, 0);
						if( nextObj == nextSets[i] )
						{
							continue;
						}
						chainMove.Remove("x");
						chainMove.Add("x", 8f*(i+1-nextSetsIndex));
					}
					
					iTween.MoveTo(nextSets[i].gameObject, chainMove);
				}
			}
    }
  }
	
	/// <summary>
	/// Calling a method for processing when playing in the 3rd floor
	/// Codes in connection with the magma process
	/// </summary>
	IEnumerator MoveCompleteForMulti()
	{
    // Waits one frame before tearing the chain down. It parks and deactivates every chain floor,
    // and it needs nextSets to be non-empty for the wall repair at its end.
    yield return null;  
		
		for( int i = 0 ; i < nextSets.Count ; i++ )
		{
			nextSets[i].transform.position = Vector3.down*100;
      nextSets[i].gameObject.SetActive(false);
		}
		
    nextSets[nextSets.Count-1].RepairWallForMulti();
    
    // Resets the cursor and list so the next multi start builds a fresh chain.
    nextSetsIndex = 1;
    nextSets.Clear();
    
    if( coinObject.activeSelf )
    {
      coinComponent.CoinProcess();
    }
	}
  
  /// <summary>
  /// MoveComplete
  /// After the floor space adjustment is complete, the next floor is set and the player processing is performed.
  /// </summary>
  private void MoveComplete()
  {
    // Runs when the player's tween completes. The floor that just slid in becomes the centre at
    // the origin, and a new next floor is chosen.
    FloorSet prevObj = centerObj;
    centerObj = nextObj;
    centerObj.transform.localPosition = Vector3.zero;
    
    // After a floor marked lastObjecct, the following floor is still chosen but parked at y -100
    // until MoveOK places it.
    if( centerObj.lastObjecct )
    {
      nextObj = GetNextFloorSet(false);
      nextObj.transform.localPosition = new Vector3(0, -100, 0);
    }else
    {
      nextObj = GetNextFloorSet(false);
    }
    
    // Only single floors are parked here. Chain floors are cleared by MoveCompleteForMulti.
    if( prevObj.single )
    {
      prevObj.transform.position = Vector3.down * 100;
    }
    
    player.ShowCharacter();
		
		// Stopping the old coroutine first keeps exactly one magma loop running. Each move
		// restarts the magma behind the player.
		if( magmaProcess != null )
		{
			StopCoroutine(magmaProcess);
		}
		magmaProcess = StartCoroutine(MagmaProcess());
    
    if( coinObject.activeSelf )
    {
      coinComponent.CoinProcess();
    }
  }
  
  /// <summary>
  /// Pauses the game.
  /// </summary>
  public void PauseGame()
  {
    // The button sound plays even when the call is ignored because the game is not in PLAY.
    SoundManager.instance.PlaySFX(SFX.BUTTON);
    if( pauseState == PAUSESTATE.PLAY )
    {
      pauseObject.SetActive(true);
      pauseButtonsObject.SetActive(true);
      
			pauseBG.SetActive(true);
      pauseState = PAUSESTATE.PAUSE;
      // A timeScale of 0 freezes scaled-time coroutines such as MagmaProcess and DoorOpenEffect.
      Time.timeScale = 0;
    }
  }
  
  /// <summary>
  /// Hides the pause user interface.
  /// </summary>
  public void HidePauseUI()
  { 
    // Only PAUSE resumes, so repeated Escape presses during the countdown are ignored.
    if( pauseState == PAUSESTATE.PAUSE )
    {
      ResumeGame();
    }
  }
  
  /// <summary>
  /// Resumes the game.
  /// </summary>
  public void ResumeGame()
  {
    pauseState = PAUSESTATE.RESUME_ING;
    // Started and stopped by name, because StopCoroutine with a string only stops coroutines
    // started with a string. This restarts the countdown instead of running two countdowns.
    StopCoroutine("ResumeGameProcess");
    StartCoroutine("ResumeGameProcess");
  }
  
  IEnumerator ResumeGameProcess()
  {
    pauseButtonsObject.SetActive(false);
    float deltaTime = 0;
		
    resumeCountObj.gameObject.SetActive(true);
    // Shows sprites bg_img_3, bg_img_2 and bg_img_1 for 0.75 s each, about 2.25 s in all. Unscaled
    // time is used because timeScale is still 0.
    for( int i = 0 ; i < 3 ; i++ )
    {
      deltaTime = 0;
      SoundManager.instance.PlaySFX(SFX.PAUSE_COUNT);
      resumeCountObj.spriteName = "bg_img_"+(3-i);
      while( deltaTime < 0.75f )
      {
        deltaTime += Time.unscaledDeltaTime;
        yield return new WaitForEndOfFrame();
      }
    }
    
    Time.timeScale = 1;
    // Time resumes one fixed step before PLAY is restored, and the current NGUI touch is cleared,
    // so the button press that resumed cannot leak into gameplay.
    yield return new WaitForFixedUpdate();
    pauseState = PAUSESTATE.PLAY;
    UICamera.currentTouch = null;
    
    resumeCountObj.gameObject.SetActive(false);

    pauseBG.SetActive(false);
    
    resumeGoObj.gameObject.SetActive(true);
    resumeGoObj.color = Color.white;
    deltaTime = 0;
    SoundManager.instance.PlaySFX(SFX.GO);
    
    // The GO sprite fades at 2 per unscaled second, so it is gone after about 0.5 s. The pause
    // object then hides one scaled second later.
    while( deltaTime < 1 )
    {
      resumeGoObj.color = Color.white * (1.0f - deltaTime);
      deltaTime += Time.unscaledDeltaTime*2.0f;
      yield return new WaitForEndOfFrame();
    }
    yield return new WaitForSeconds(1);
    pauseObject.SetActive(false);
  }
  /// <summary>
  /// characterIndex must be a valid index into charactersResult. The previously shown result
  /// character is hidden first, so only one stays active.
  /// </summary>
  private void ResultUiOnOff(bool state)
  {
    if( lastPlayedCharacter != null )
		{
			lastPlayedCharacter.SetActive(false);
		}
		
    int characterIndex = RecordManager.instance.characterIndex;
    lastPlayedCharacter = charactersResult[characterIndex];
		lastPlayedCharacter.SetActive(true);
    
		resultObject.SetActive(state);
		
    gameMenuObject.SetActive(false);
    
		bonusCharacterObject.gameObject.SetActive(false);
    freeGiftObject.SetActive(false);
    resultCharacterPanel.SetActive(true);
    
    CheckWinAprizeMenu();
		
		if( !RecordManager.instance.writeReview )
		{
			rateUsMenu.SetActive(true);
		}else
		{
			rateUsMenu.SetActive(false);
		}
		
    // Best score
    if( RecordManager.instance.score > RecordManager.instance.bestscore )
    {
      bestScoreObject.SetActive(true);
      RecordManager.instance.bestscore = RecordManager.instance.score;
    }else
    {
      bestScoreObject.SetActive(false);
    }
    RecordManager.instance.SaveData();
    SoundManager.instance.PlaySFX(SFX.GAMEOVER_POPUP);
  }
  
  private void CheckWinAprizeMenu()
  {
    // The prize menu needs at least the price in coins. Otherwise the earn menu shows, but only
    // when a rewarded video is ready.
    if( RecordManager.instance.coin >= bonusCharacterObject.price )
    {
      winAprizeMenu.SetActive(true);
      earnCoinMenu.SetActive(false);
    }else
    {
      winAprizeMenu.SetActive(false);
      if( UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideoZone") )
      {
        earnCoinMenu.SetActive(true);
      }else
      {
        earnCoinMenu.SetActive(false);
      }
    }
  }
	
	public void OnTriggerEnter(Collider other)
	{
    // Any collider entering this trigger ends the run. The magma loop and UpdateState input both
    // check isDead.
    isDead = true;
	}
	
	IEnumerator MagmaProcess()
	{ 
		// The magma waits 0.3 s before moving, except while inside a chain after its first floor.
		if( !multiProgress || multiStart )
		{
			yield return new WaitForSeconds(0.3f);
		}
    
    // magmaStep indexes both speed tables, so it must stay between 0 and 4. Score 0-2 gives 0, 3-5
    // gives 1, 6-9 gives 2, 10-18 gives 3 and 19-21 gives 4. At 22 or more the previous value stays.
    // For example, score 12 uses 3.0 units/s, or 3.7 inside a multi chain.
    if( RecordManager.instance.score < 3 )
    {
      magmaStep = 0;
    }else if( RecordManager.instance.score < 6 )
    {
      magmaStep = 1;
    }else if( RecordManager.instance.score < 10 )
    {
      magmaStep = 2;
    }else if( RecordManager.instance.score < 19 )
    {
      magmaStep = 3;
    }else if( RecordManager.instance.score < 22 )
    {
      magmaStep = 4;
    }
    
		Vector3 magmaLocalPos;
    
    SoundManager.instance.PlaySFX(SFX.MAGMA);
    
		
		magmaLocalPos = InitMagma();
		// Each frame the magma moves along its negative forward axis, which InitMagma turned to
		// face the origin.
		while( !GameState.instance.isDead )
		{
			if( !multiProgress || multiStart )
			{
				magmaLocalPos -= magma.transform.forward * Time.deltaTime * magmaSpeedDB[magmaStep];
			}else
			{
				magmaLocalPos -= magma.transform.forward * Time.deltaTime * magmaSpeedMultiDB[magmaStep];
			}
			magma.transform.localPosition = magmaLocalPos;
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Places the magma behind the player, opposite lastMoveWay: 4.6 units out normally, or 7.5
	/// inside a running chain. It rotates the magma so that subtracting forward moves it toward the
	/// origin. For UP, the magma is at z -4.6 with yaw 180, so forward is -z and the magma advances
	/// toward +z. If lastMoveWay is none of the four directions, it stays at (0, -1, 0) with no
	/// rotation.
	/// </summary>
	Vector3 InitMagma()
	{
		Vector3 pos = new Vector3(0, -1, 0);
		Vector3 rot = Vector3.zero;
		
		if( player.lastMoveWay == MOVEWAY.UP )
		{   
      if( nextSets.Count == 0 || multiStart )
      {
        pos.z = -4.6f;
      }else
      {
        pos.z = -7.5f;
      }
      rot.y = 180;
		}else if( player.lastMoveWay == MOVEWAY.DOWN )
		{
      if( nextSets.Count == 0 || multiStart )
      {
        pos.z = 4.6f;
      }else
      {
        pos.z = 7.5f;
      }
		  rot.y = 0;
    
		}else if( player.lastMoveWay == MOVEWAY.LEFT )
		{
      if( nextSets.Count == 0 || multiStart )
      {
        pos.x = 4.6f;
      }else
      {
        pos.x = 7.5f;
      }
		  rot.y = 90;
		}else if( player.lastMoveWay == MOVEWAY.RIGHT )
		{
      if( nextSets.Count == 0 || multiStart )
      {
        pos.x = -4.6f;
      }else
      {
        pos.x = -7.5f;
      }
		  rot.y = -90;
		}
		magma.transform.localPosition = pos;
		magma.transform.localEulerAngles = rot;
		
		return pos;
	}
	
  public void DeadMenuActive()
  {
    // isDead is set at once so input and the magma stop before the result UI appears.
    isDead = true;
    
    // String-based start and stop keep a single result sequence pending if this is called twice.
    StopCoroutine("DeadMenuActiveProcess");
    
    StartCoroutine("DeadMenuActiveProcess");
  }
  
  private void FreeGiftCheck()
  {
    // The gift index is clamped so indexes past the table reuse the 360-minute gap. With index 0
    // the gap is 0, so any elapsed time shows the gift menu.
    int freeGiftIndex = Mathf.Min(RecordManager.instance.freeGiftIndex, freeGiftGap.Length-1);
    DateTime prevTime = RecordManager.instance.FreeGiftTime();
    
    TimeSpan span = DateTime.Now - prevTime;
    
    if( span.TotalMinutes > freeGiftGap[freeGiftIndex] )
    {
      freeGiftMenu.SetActive(true);
      freeGiftWaitMenu.SetActive(false);
    }else
    {
      freeGiftMenu.SetActive(false);
      freeGiftWaitMenu.SetActive(true);
      
      // Remaining minutes come from the span's Hours and Minutes fields only. A 180-minute gap
      // with 20 minutes elapsed gives 160, shown as "Free Gift in 2:40". A 60-minute gap with 25
      // minutes elapsed gives "Free Gift in 35m".
      int gapHour = span.Hours;
      int gapMin = gapHour*60;
      gapMin += span.Minutes;
      gapMin = freeGiftGap[freeGiftIndex] - gapMin;
      
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      
      if( gapMin > 60 )
      {
        sb.AppendFormat("Free Gift in {0}:{1:D2}", gapMin/60, gapMin%60);
        freeGiftLabel.text = sb.ToString();
      }else
      {
        sb.AppendFormat("Free Gift in {0}m", gapMin);
        freeGiftLabel.text = sb.ToString();
      }
    }
  }
	
  IEnumerator DeadMenuActiveProcess()
  {
    FreeGiftCheck();
    // The free-gift labels are set first, then the result panel opens after the player's death
    // time plus one scaled second.
    yield return new WaitForSeconds(player.deadTime+1.0f);
    ResultUiOnOff(true);
  } 
    
  public void ShowUnityAds()
  {
    earnCoinMenu.SetActive(false);
    UnityEngine.Advertisements.Advertisement.Show("rewardedVideoZone", new UnityEngine.Advertisements.ShowOptions
			{
			  resultCallback = result => {
				// Time is restored whatever the ad's outcome. Coins are added only when the ad
				// reports Finished.
				Time.timeScale = 1;
				if (result == UnityEngine.Advertisements.ShowResult.Finished) 
				{
          RecordManager.instance.coin += movieAdsBonus;
        }
			  }
			});
  }
  
  public void ShowFreeCharacter()
  {
    bonusCharacterObject.gameObject.SetActive(true);
    resultCharacterPanel.SetActive(false);
  }
	
	public void HideFreeCharacter()
	{
    // While the box-opening animation runs, the bonus panel stays open and the call does nothing.
    if( bonusCharacterObject.OpenBoxProgress() )
    {
      return;
    }
		
		SoundManager.instance.PlaySFX(SFX.BUTTON);
		bonusCharacterObject.gameObject.SetActive(false);
    resultCharacterPanel.SetActive(true);
	
    CheckWinAprizeMenu();
	}
  
  public void ShowFreeGift()
  {
    freeGiftObject.SetActive(true);
    resultCharacterPanel.SetActive(false);
    
    // Opening the gift panel also starts the next gift wait and schedules its notification.
    NextFreeGiftTime();
  }
  
  public void HideFreeGift()
  {
    freeGiftObject.SetActive(false);
    freeGiftMenu.SetActive(false);
    resultCharacterPanel.SetActive(true);
  }
  
  public void GoToTitle()
  {
    // Shows an interstitial on every fourth return to the title and counts the calls in between.
    if( deadAdsCheckCount >= deadAdsMaxCount )
    {
      deadAdsCheckCount = 0;
      GoogleMobileAdsManager.instance.ShowInterstitial();
    }else
    {
      deadAdsCheckCount++;
    }
    
    SoundManager.instance.PlaySFX(SFX.BUTTON);
    // The round is reset before the app state changes, so the title appears over a fresh board.
    InitState();
    AppManager.instance.appState = APPSTATE.TITLE;
  }
  
  public void ShowLeaderBoard()
  {
    SoundManager.instance.PlaySFX(SFX.BUTTON);
    GameServiceManager.instance.ShowLeaderboardUI(VoxelBusters.NativePlugins.eLeaderboardTimeScope.WEEK);
  }
  
  public void ShowAchievements()
  {
    SoundManager.instance.PlaySFX(SFX.BUTTON);
    GameServiceManager.instance.ShowAchievementsUI();
  }
  
  public void NextFreeGiftTime()
  {
    int index = Mathf.Min(RecordManager.instance.freeGiftIndex, freeGiftGap.Length-1);
    
    // The post-increment passes the current gap to RecordManager, then the index moves to the next
    // gap. With freeGiftIndex 2, RecordManager receives 6 and the notification is scheduled for
    // freeGiftGap[3]*60 = 1800 seconds.
    RecordManager.instance.NextFreeGiftTime(freeGiftGap[index++]);
    index = Mathf.Min(index, freeGiftGap.Length-1);
    
    Debug.Log("Registerd ========================== " + (freeGiftGap[index] * 60));
    
    NPBinding.NotificationService.ScheduleLocalNotification( CreateNotification(freeGiftGap[index] * 60, VoxelBusters.NativePlugins.eNotificationRepeatInterval.NONE));
  }
  
  //Helper Method
	private VoxelBusters.NativePlugins.CrossPlatformNotification CreateNotification(long _fireAfterSec, VoxelBusters.NativePlugins.eNotificationRepeatInterval _repeatInterval)
	{
		// Builds a one-off local notification firing _fireAfterSec seconds after the device's
		// local time now. It is given iOS and Android platform properties and a custom data
		// dictionary.
		IDictionary _customDataDict	= new Dictionary<string, string>();
		_customDataDict[@"data"]			= "add what is required";
    
		
		//iOS Specific Properties
		VoxelBusters.NativePlugins.CrossPlatformNotification.iOSSpecificProperties      _iPhoneProp	    = new VoxelBusters.NativePlugins.CrossPlatformNotification.iOSSpecificProperties();
		_iPhoneProp.HasAction		= true;
		_iPhoneProp.AlertAction		= @"alert action";
    
		//Android Specific Properties
		VoxelBusters.NativePlugins.CrossPlatformNotification.AndroidSpecificProperties 	_androidProp	= new VoxelBusters.NativePlugins.CrossPlatformNotification.AndroidSpecificProperties();
		_androidProp.ContentTitle	= "Swipe Me Out";
		_androidProp.TickerText		= "Yeah! Free Gift is ready! Slide in and see what's there!";
		_androidProp.LargeIcon		= "Icon128x128.png";
    
		//Passing Notification fields
		VoxelBusters.NativePlugins.CrossPlatformNotification            _notification    = new VoxelBusters.NativePlugins.CrossPlatformNotification();
    _notification.AlertBody			= "Play game to get a Free Gift!";
    // FireDate is computed from DateTime.Now, so it follows the device's local clock.
    _notification.FireDate			= System.DateTime.Now.AddSeconds(_fireAfterSec);
    _notification.RepeatInterval	= _repeatInterval;
    _notification.SoundName			= @"Notification.mp3";
    _notification.UserInfo			= _customDataDict;
    _notification.iOSProperties		= _iPhoneProp;
    _notification.AndroidProperties	= _androidProp;
		
    return _notification;
	}
}
