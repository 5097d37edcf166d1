/*
 * Wraps the GoogleAnalytics client for game events. Awake stores the component as a static
 * instance so other code can log through it. Start begins tracking and records a "Game Start"
 * screen hit. Every Log method sends one event, timing or screen hit through
 * GoogleAnalytics.Client.
 */
using UnityEngine;

public class GoogleAnalysticsManager : MonoBehaviour {
    public static GoogleAnalysticsManager instance { get; private set; }
    void Awake () { instance = this; }

    void Start () {
        GoogleAnalytics.StartTracking();
        LogCurrentScene("Game Start");
    }
    void OnApplicationQuit() {
	 
    }

    // Achievement, hero purchase, weapon upgrade
    public void LogUnlockAchievement(string achievementName) {
        // Each unlock sends an event value of 1, so unlocks can be counted.
        GoogleAnalytics.Client.SendEventHit("Achievement", "Unlocked", achievementName, 1, false);
    }

    public void LogWeaponUpgrade(string upgradeName, int upgradeValue) {
        // The upgrade amount becomes the event value.
        GoogleAnalytics.Client.SendEventHit("Weapon", "Upgrade", upgradeName, upgradeValue, false);
    }

    public void LogHireHero(string heroName) {
        GoogleAnalytics.Client.SendEventHit("Hire Hero", "Hire", heroName, 1, false);
    }

    public void LogGetHeroTiming(int playTime, string heroName) {
        // Timing hits use a category per hero, "Hire Hero " plus the name, with playTime as the
        // measured value.
        GoogleAnalytics.Client.SendUserTimingHit("Hire Hero " + heroName, "hire", playTime, heroName);
    }

    public void LogUpgradeHeroTiming(int upgradeLevel, int playTime, string heroName) {
        // Shares the hire category, with level 3 labelled "Upgrade_3", so a hero's upgrade timings
        // group with its hire timing.
        GoogleAnalytics.Client.SendUserTimingHit("Hire Hero " + heroName, "Upgrade_" + upgradeLevel, playTime, heroName);
    }

    public void LogCurrentScene(string sceneName) {
        GoogleAnalytics.Client.SendScreenHit(sceneName);
    }
}
