/*
 * Demo component that, on first launch only, schedules five notifications 10 to 30 seconds ahead.
 * It logs each fired and clicked event to an on-screen label and clears every notification it
 * handles. Callbacks are held back for 17 seconds to show queued delivery.
 */
using UnityEngine;
using System.Collections;
using Cynora.Notifications;


public class Test1 : MonoBehaviour {

	int id = -1;
	string msg = string.Empty;
    	// Use this for initialization
    void Start()
    {
        NotificationsManager.Instance.NotificationFired +=
            new Cynora.Notifications.NotificationFiredHandler(HandleFire);
        NotificationsManager.Instance.NotificationClicked += 
            new Cynora.Notifications.NotificationClickedHandler(HandleClick);
                
        // Started by name, so the coroutine method must keep the name Ready.
        StartCoroutine("Ready");

        // The flag is saved immediately, so later launches skip scheduling even if the app quits
        // before any notification fires; pending ones still reload from the manager's store.
        if (PlayerPrefs.GetInt("test", 0) == 0)
        {
            PlayerPrefs.SetInt("test", 1);
            PlayerPrefs.Save();

            var n1 = Notification.BuildNotification("Hello World 1", System.DateTime.Now.AddSeconds(10));
            n1.AndroidTitle = "Hi 1";
            n1.LocalData.Add("test", "Hi 1");

            var n2 = Notification.BuildNotification("Hello World 2", System.DateTime.Now.AddSeconds(15));
            n2.AndroidTitle = "Hi 2";
            n2.LocalData.Add("test", "Hi 2");

            var n3 = Notification.BuildNotification("Hello World 3", System.DateTime.Now.AddSeconds(20));
            n3.AndroidTitle = "Hi 3";
            n3.LocalData.Add("test", "Hi 3");

            var n4 = Notification.BuildNotification("Hello World 4", System.DateTime.Now.AddSeconds(25));
            n4.AndroidTitle = "Hi 4";
            n4.LocalData.Add("test", "Hi 4");

            var n5 = Notification.BuildNotification("Hello World 5", System.DateTime.Now.AddSeconds(30));
            n5.AndroidTitle = "Hi 5";
            n5.LocalData.Add("test", "Hi 5");

            NotificationsManager.Instance.ScheduleNotification(n1);
            NotificationsManager.Instance.ScheduleNotification(n2);
            NotificationsManager.Instance.ScheduleNotification(n3);
            NotificationsManager.Instance.ScheduleNotification(n4);
            NotificationsManager.Instance.ScheduleNotification(n5);
        }
        else
        {
            Debug.Log("Skipping notifications");
        }
    }

    IEnumerator Ready() {
        // After 17 seconds, the 10 s and 15 s notifications have already expired, so their queued
        // fired events arrive together; the other three fire live.
        yield return new WaitForSeconds(17);
        NotificationsManager.Instance.ReadyForCallbacks = true;
    }

    void HandleFire(NotificationsManager o, NotificationFiredEventArgs e)
    {
    	// NotificationCount is read before ClearNotification, so it still includes the
    	// notification being handled.
    	string s = "Handling event " + e.Notification.Id + " at " + e.Notification.FireDate + " of " + o.NotificationCount;
    	Debug.Log(s);
		msg = msg + s + "\n";
        // Clearing inside the handler works because the manager iterates over a copy of its
        // callback queue.
        o.ClearNotification(e.Notification);
    }


    void HandleClick(NotificationsManager o, NotificationClickedEventArgs e)
    {
    	string s = "Handling notification clicked " + e.Notification.Id + " at " + e.Notification.FireDate + " of " + o.NotificationCount;
    	Debug.Log(s);
		msg = msg + s + "\n";
        o.ClearNotification(e.Notification);
        // Kept for OnGUI, which shows the last clicked id once one exists.
        id = e.Notification.Id;
    }

   
    void OnGUI() {
        GUI.Label(new Rect(10, 150, 500, 300), msg);
        if (id != -1)
        {
            GUI.Label(new Rect(10, 10, 100, 100), id.ToString());    
        }
    }
}
