/*
 * Android push support. Registering starts push handling through the Mixpanel people API with the
 * Google project number given at construction. It then reports registration success at once with a
 * null token, and notifications are always reported as enabled.
 */
using Cynora.MixpanelBridge;
using UnityEngine;

namespace Cynora.PushNotifications {
public class PushNotificationsAndroidImpl : PushNotifications {
    private string googleProjectNo;

    public PushNotificationsAndroidImpl (string googleProjectNo){
        this.googleProjectNo = googleProjectNo;
    }
    
    public override void RegisterForPushNotifications(){
        Mixpanel.People.InitPushHandling(googleProjectNo);
        OnDidRegisterForPushNotifications (null);
    }
    
    public override bool IsNotificationEnabled(){
        return true;
    }
    
    public override void CheckForNotifications(){}
}
}
