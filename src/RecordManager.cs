/*
 * Holds the score, best score, coins, selected character, owned characters, achievements,
 * free-gift time and flags in anti-cheat obscured types, persisting them through ObscuredPrefs
 * under string keys. The score, bestscore and coin setters also refresh their UI labels, so those
 * labels must be assigned before Awake runs. Awake publishes the instance, zeroes the score and
 * loads the saved data. LoadData finishes by choosing a new ObscuredInt crypto key.
 */
using System;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class RecordManager : MonoBehaviour 
{
    public static RecordManager instance { get; private set; }

    public bool writeReview;
    private ObscuredInt _bestscore = 0;
    public int bestscore
    {
        get 
        {
            return _bestscore;
        }
        set 
        {
            _bestscore = value;
            StringBuilder builder = new StringBuilder();
            // A best score of 12 shows as "BEST: 12" on every best-score label.
            builder.AppendFormat("BEST: {0}", _bestscore);
          
            for(int i=0;i<bestScoreLabel.Length;i++)
                bestScoreLabel[i].text = builder.ToString();
            
            // The best score is persisted on every set, so loading it in LoadData also writes it
            // straight back.
            ObscuredPrefs.SetInt("bestscore", _bestscore);
        }
    }

    private ObscuredInt _score;
    public int score 
    {
        get 
        {
            return _score;
        }
        set 
        {
            _score = value;
            StringBuilder builder = new StringBuilder();
            // The score is only shown here and is never saved. SaveData reports it to the game
            // services instead.
            builder.Append(_score);
         
            for(int i=0;i<scoreText.Length;i++)
                scoreText[i].text = builder.ToString();
        }
    }

    private ObscuredInt _coin;
    public int coin
    {
        get
        {
            return _coin;
        }
        set
        {
            _coin = value;
            // Negative results clamp to zero, so spending 50 from 30 leaves 0. The balance is
            // persisted only by SaveData or SaveCharacter.
            if(_coin <= 0) _coin = 0; 

            coinLabel.text = string.Empty + _coin;
        }
    }

    /// <summary>
    /// This index selects both Player.characters and the per-character death effect.
    /// </summary>
    public ObscuredInt characterIndex;

    public UILabel[] scoreText;
    public UILabel[] bestScoreLabel;
    public UILabel coinLabel;

	public GameObject bestScoreObj;

    void Awake()
    {
        instance = this;

        score = 0;
        LoadData();
    }

    void LoadData()
    {
        bestscore = ObscuredPrefs.GetInt("bestscore", 0);

        coin = ObscuredPrefs.GetInt("coin", 0);

        characterIndex = ObscuredPrefs.GetInt("characterIndex", 0);

        tuto = ObscuredPrefs.GetBool("tuto", false);
        
        // Character 0 defaults to owned, and characters 1 through 299 default to not owned. That
        // count matches the fixed 300-entry array.
        _ownedCharacters[0] = ObscuredPrefs.GetBool("character_0", true);
        for (int i = 1; i < 300; i++)
        {
            _ownedCharacters[i] = ObscuredPrefs.GetBool("character_" + i, false);
        }
        
        // A stored index of -1 means no gift schedule exists yet. The time defaults to now, and
        // NextFreeGiftTime(0) saves the current time and raises the index to 0.
        freeGiftIndex = ObscuredPrefs.GetInt("freeGiftIndex", -1);
        var time = DateTime.Now;
        freegift_year = ObscuredPrefs.GetInt("freegift_year", time.Year);
        freegift_month = ObscuredPrefs.GetInt("freegift_month", time.Month);
        freegift_day = ObscuredPrefs.GetInt("freegift_day", time.Day);
        freegift_hour = ObscuredPrefs.GetInt("freegift_hour", time.Hour);
        freegift_min = ObscuredPrefs.GetInt("freegift_min", time.Minute);
        freegift_sec = ObscuredPrefs.GetInt("freegift_sec", time.Second);
        if (freeGiftIndex == -1)
        {
            NextFreeGiftTime(0);
        }

        writeReview = ObscuredPrefs.GetBool("writeReview", false);
        
        achievementClear = new bool[50];
        for (int i = 0; i < 50; ++i)
        {
            // The keys are zero-padded to three digits: 5 becomes achievementClear_005 and 23
            // becomes achievementClear_023. SaveAchievements must use the same padding.
            if (i < 10)
            {
                achievementClear[i] = ObscuredPrefs.GetBool("achievementClear_00" + i, false);
            }
            else
            {
                achievementClear[i] = ObscuredPrefs.GetBool("achievementClear_0" + i, false);
            }
        }
            
        // The integer overload of Random.Range excludes its upper bound, so the new key is between
        // 100 and 9999.
        UpdateKey();
    }

    private bool[] achievementClear = new bool[50];
    public bool IsClearAchievement(int i)
    {
        return achievementClear[i];
    }
    
    /// <summary>
    /// Marks achievement i as cleared both in prefs and in memory. The index must be between 0 and
    /// 49 to fit the array.
    /// </summary>
    public void SaveAchievements(int i)
    {
        if (i < 10)
        {
            ObscuredPrefs.SetBool("achievementClear_00" + i, true);
        }
        else
        {
            ObscuredPrefs.SetBool("achievementClear_0" + i, true);
        }
        achievementClear[i] = true;
    }

    /// <summary>
    /// Writes the best score, coins and selected character, then sends the current run's score to
    /// the game service for both the leaderboard and point progress.
    /// </summary>
    public void SaveData()
    {
        ObscuredPrefs.SetInt("bestscore", bestscore);

        ObscuredPrefs.SetInt("coin", coin);

        ObscuredPrefs.SetInt("characterIndex", characterIndex);

        GameServiceManager.instance.ReportScore(instance.score);
        GameServiceManager.instance.ReportPointProgress(instance.score);
    }

    private ObscuredBool[] _ownedCharacters = new ObscuredBool[300];

    public bool HaveCharacter(int index)
    {
        return _ownedCharacters[index];
    }

    /// <summary>
    /// The ownership flag and the current coin balance are written together, so an unlock and the
    /// coins spent on it are stored in the same step.
    /// </summary>
    public void SaveCharacter(int index)
    {
        _ownedCharacters[index] = true;
        ObscuredPrefs.SetBool("character_" + index, true);
        ObscuredPrefs.SetInt("coin", coin);
    }

    public void WriteReview()
    {
        writeReview = true;
        ObscuredPrefs.SetBool("writeReview", writeReview);

        Invoke("GetReviewReward", 0.1f);
    }

    void GetReviewReward()
    {
    }

    bool tuto;

    /// <summary>
    /// Writes whatever value tuto holds; the shown code sets it only in LoadData.
    /// </summary>
    public void SaveTutorial()
    {
        ObscuredPrefs.SetBool("tuto", tuto);
    }

    public ObscuredInt freeGiftIndex = 0;

    ObscuredInt freegift_year = 0;
    ObscuredInt freegift_month = 0;
    ObscuredInt freegift_day = 0;
    ObscuredInt freegift_hour = 0;
    ObscuredInt freegift_min = 0;
    ObscuredInt freegift_sec = 0;
    public void UpdateKey()
    {
        ObscuredInt.SetNewCryptoKey(UnityEngine.Random.Range(100, 10000));
    }

    public DateTime FreeGiftTime()
    {
        return new DateTime(freegift_year, freegift_month, freegift_day, freegift_hour, freegift_min, freegift_sec);
    }

    /// <summary>
    /// Stamps now plus min minutes as the next gift time, stored as local-time parts. For example,
    /// 30 minutes after 10:45 saves 11:15. Each call also increments and saves freeGiftIndex.
    /// </summary>
    public void NextFreeGiftTime(int min)
    {
        var time = DateTime.Now;
        time = time.AddMinutes(min);
        freegift_year = time.Year;
        freegift_month = time.Month;
        freegift_day = time.Day;
        freegift_hour = time.Hour;
        freegift_min = time.Minute;
        freegift_sec = time.Second;
        ObscuredPrefs.SetInt("freegift_year", freegift_year);
        ObscuredPrefs.SetInt("freegift_month", freegift_month);
        ObscuredPrefs.SetInt("freegift_day", freegift_day);
        ObscuredPrefs.SetInt("freegift_hour", freegift_hour);
        ObscuredPrefs.SetInt("freegift_min", freegift_min);
        ObscuredPrefs.SetInt("freegift_sec", freegift_sec);

        freeGiftIndex++;
        ObscuredPrefs.SetInt("freeGiftIndex", freeGiftIndex);
    }
}
