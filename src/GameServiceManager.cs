using UnityEngine;

using VoxelBusters.NativePlugins;

/// <summary>
/// Wraps sign-in, a single leaderboard and five point achievements. The methods shown read only the
/// _android ID arrays.
/// </summary>
public class GameServiceManager : MonoBehaviour 
{
	//====================================================================================================
	// Semi-Public properties
	//====================================================================================================
	
	//====================================================================================================
	// Leaderboards are contests in which scores from multiple players are compared. 
	// Each leaderboard tracks only one score although it can filter this to show just your friends' scores.
	//
	// Target OS Level   :    	Both (iOS and Android)
	// Remember          :    	You need to create leaderboards on respective developer section before using them in your app.
	//                      	Usefull Links:- 
	//                              https://developer.apple.com/library/ios/documentation/NetworkingInternet/Conceptual/GameKit_Guide/LeaderBoards/LeaderBoards.html
	//                              https://developers.google.com/games/services/android/leaderboards
	//====================================================================================================
	[SerializeField]				
	[Header("Leaderboard Properties")]
	private string[] leaderboardID_iOS = new string[]{};

	[SerializeField]
	private string[] leaderBoardID_android = new string[]{};
	
	[SerializeField]
	[Header("Achievement Properties")]
	//====================================================================================================
	// Game Center for iOS (iOS 7 and later) uses achievements to provide added incentive for players to 
	// engage with your game in different ways, such as trying different tactics or overcoming a difficult 
	// obstacle. Use  these achievements with leaderboards, challenges, or turn- based games to make your 
	// game more engaging.
	//
	// Target OS Level   :    	Both (iOS and Android)
	// Remember          :    	GameKit introduces several restrictions when designing unique achievements 
	//                      	and their descriptions.
	//                          Useful Links:- https://developer.apple.com/library/ios/documentation/NetworkingInternet/Conceptual/GameKit_Guide/Achievements/Achievements.html
	//====================================================================================================
	
	[SpaceAttribute(10f)]
	[SerializeField]
	private string[] achievementIDList_iOS = new string[]{};

	[SerializeField]
	private string[] achievementIDList_android = new string[]{};
	
	//====================================================================================================
	
	
	//====================================================================================================
	// Private properties
	//====================================================================================================

    public static GameServiceManager instance { get; private set; }

    private Leaderboard     _curLeaderboard		= null;
	
	//====================================================================================================
	// METHODs : Game Service
	//====================================================================================================

    void Awake()
    {
        instance = this;
    }

    public bool IsAvailableGameService()
    {
        return NPBinding.GameServices.IsAvailable();
    }

    public bool IsAuthenticated()
    {
        return NPBinding.GameServices.LocalUser.IsAuthenticated;
    }
	//====================================================================================================
	// Authenticate local player for using Game Services Features.
	//====================================================================================================
	public  void		Login()
	{
        // No sign-in is attempted while offline. Nothing in this class retries it later.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }
        // When already signed in, this returns before Authenticate, so the leaderboard object is
        // not recreated.
        if (IsAuthenticated() == true )
        {
            return;
        }

        NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) =>
        { 
            //====================================================================================================
             // Check whether authentication process succeeded
             //====================================================================================================
	       if (_success)
		  {
		         // The leaderboard is created only after sign-in succeeds, using the first android
		         // leaderboard ID, so that array must not be empty. The error string is ignored on
		         // failure.
		         CreateLeaderboard(leaderBoardID_android[0]);
		  }
    });
	}

	//====================================================================================================
	// Creates a leaderboard object with the specified leaderboard identifier.
	//====================================================================================================
	private Leaderboard	CreateLeaderboard(string _leaderboardID)									
	{
		// Creating new leaderboard instance. 
		// You need to create leaderboards on respective developer portal before using them in your app to retrieve 
		// meaningful information.
		_curLeaderboard = NPBinding.GameServices.CreateLeaderboardWithID(_leaderboardID);
		
		// Setting the maximum no.of scores to be retrieved.
		_curLeaderboard.MaxResults		= 20;

		return _curLeaderboard;
	}

	//====================================================================================================
	// Report leaderboard 
	//====================================================================================================
	public void ReportScore(int score)
	{
        // Always reports to the first android leaderboard.
        ReportScore(leaderBoardID_android[0], score);
	}

	public void ReportScore(string _leaderboardID, int score)										
	{
		// The report result is discarded, so a failed score report is neither logged nor retried.
		NPBinding.GameServices.ReportScoreWithID(_leaderboardID, score, (bool _status, string _error) => 
        {
        });
    }

	//====================================================================================================
	// Presents a leaderboard user interface on top of your app's user interface.
	//====================================================================================================
	public void ShowLeaderboardUI(eLeaderboardTimeScope timeScope)										
	{
		// Shows the first android leaderboard. Any error passed to the callback is ignored.
		NPBinding.GameServices.ShowLeaderboardUIWithID(leaderBoardID_android[0], timeScope, (string _error) =>
		{
        });
	}

	private Achievement	CreateAchievement(string _achievementID)
	{
		return NPBinding.GameServices.CreateAchievementWithID(_achievementID);
	}

    /// <summary>
    /// Five thresholds: achievement i qualifies when point &gt;= (i+1)*10, that is 10, 20, 30, 40
    /// and 50. Example: point 25 reports achievements 0 and 1 if they are not yet cleared. Needs at
    /// least five android achievement IDs.
    /// </summary>
    public void ReportPointProgress( int point )
    {
        for ( int i=0;i<5;i++ )
        {
            if ( point >= (i+1) * 10 && RecordManager.instance.IsClearAchievement( i ) == false )
            {
                ReportProgress( achievementIDList_android[i], 1);
            }
        }
    }

	public void ReportProgress(string _achievementID, int point)													
	{
		// An achievement is saved as cleared only once its report succeeds, so a failed one is sent
		// again.
		NPBinding.GameServices.ReportProgressWithID(_achievementID, point, (bool _status, string _error) => {
			//====================================================================================================
			// Check for error
			//====================================================================================================
			if (_status)
			{                                                                                                         
				Debug.Log(string.Format("Successfully reported points={0} to achievement with ID={1}.", point, _achievementID));
				RecordManager.instance.SaveAchievements(System.Array.IndexOf(achievementIDList_android, _achievementID));
			}
			else
			{
				Debug.Log(string.Format("Failed to report progress of achievement with ID={0}.", _achievementID));
			}
		
		});
	}

	//====================================================================================================
	// Displays Game Center achievements.
	//====================================================================================================
	public void ShowAchievementsUI()						
	{
		NPBinding.GameServices.ShowAchievementsUI((string _error) =>
		{
		       Debug.Log("Close Achievements ============= ");

		});
	}
	//====================================================================================================
	
}
