/*
 * A test screen for local notifications: buttons register the alert, sound and badge notification
 * types, schedule one notification to fire 1, 10 or 60 seconds after the press, or cancel every
 * scheduled one. CreateNotification builds each notification fresh with the same text, user info
 * and platform settings; only the delay differs, and none of them repeat.
 */
using UnityEngine;
using System.Collections;

using  VoxelBusters.NativePlugins;

public class LocalPushTest : MonoBehaviour 
{
	///====================================================================================================
	// GUI Functions
	//====================================================================================================
	void OnGUI()
	{
		//====================================================================================================
		// Button for registering notification settings.
		//====================================================================================================
		if (GUI.Button(new Rect(10, 10, 100, 100), "Register"))
		{
			// The flags are combined with bitwise OR, so a single call asks for all three kinds.
			NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Sound | NotificationType.Alert);
		}
		
		//====================================================================================================
		// Button for scheduling local notification.
		//====================================================================================================
		if (GUI.Button(new Rect(10, 120, 100, 100), "Push Imme"))
		{
            // The returned request ID is dropped, so in this class "Cancel All Noti" is the only way
            // to cancel.
            NPBinding.NotificationService.ScheduleLocalNotification(CreateNotification(1, eNotificationRepeatInterval.NONE));
        }
		
		//====================================================================================================
		// Button for scheduling local notification.
		//====================================================================================================
		if (GUI.Button(new Rect(10, 230, 100, 100), "Push After 10 sec"))
		{
			// The delay counts from the moment of the press, because the fire date is computed
			// from the current time when the notification is built.
			NPBinding.NotificationService.ScheduleLocalNotification(CreateNotification(10, eNotificationRepeatInterval.NONE));
		}

        //====================================================================================================
        // Button for scheduling local notification.
        //====================================================================================================
        if (GUI.Button(new Rect(10, 340, 100, 100), "Push After 60 sec"))
        {
            // Each press builds and schedules its own notification.
            NPBinding.NotificationService.ScheduleLocalNotification(CreateNotification(60, eNotificationRepeatInterval.NONE));
        }
        //====================================================================================================
        // Button for cancelling all local notification.
        //====================================================================================================
        if (GUI.Button(new Rect(120, 10, 100, 100), "Cancel All Noti"))
		{
			// Clears every scheduled local notification at once, whichever button created it.
			NPBinding.NotificationService.CancelAllLocalNotification();
		}
	}
	
	//====================================================================================================
	// NOTIFICATION METHODS
	//====================================================================================================
	
	//====================================================================================================
	// Creates  new cross platform notification.
	//====================================================================================================
	private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)									
	{
		// User info dictionary
		System.Collections.IDictionary _info = new System.Collections.Generic.Dictionary<string, string>();
		// The dictionary is passed as the notification's user info; its single "data" entry holds
		// fixed text.
		_info["data"]   =  "add what is required";

		// Settings read only for iOS; both action fields are set to fixed values.
		CrossPlatformNotification.iOSSpecificProperties _iOSProperty			   = new CrossPlatformNotification.iOSSpecificProperties();
		_iOSProperty.HasAction													   = true;
		_iOSProperty.AlertAction												   = "alert action";

		// Settings read only for Android; the sound and large icon are named by file name with
		// extension, matching the resource locations noted beside them.
		CrossPlatformNotification.AndroidSpecificProperties _androidProperty	   = new CrossPlatformNotification.AndroidSpecificProperties();
        _androidProperty.ContentTitle = "Crossy Raider";
        _androidProperty.TickerText  = "You have received a free gift!";
        _androidProperty.CustomSound = "Notification.mp3";                                  // raw - Resources/raw     | file name : Notification  | extention : .mp3
        _androidProperty.LargeIcon = "Icon128x128.png";                                  // Drawable Resources/drawable-hdpi | file name : Icon128x128 | extention : .png

        // FireDate uses local time: with a 10-second delay, a press at 12:00:00 fires at 12:00:10.
        // Every caller passes NONE as the repeat interval, so each notification fires once.
        return new CrossPlatformNotification()
            {
                AlertBody = "Play game to get a Free Gift!",
                FireDate = System.DateTime.Now.AddSeconds(_fireAfterSec),
                RepeatInterval = _repeatInterval,
                UserInfo = _info,
                iOSProperties = _iOSProperty,
                AndroidProperties = _androidProperty
            };
	}
}
