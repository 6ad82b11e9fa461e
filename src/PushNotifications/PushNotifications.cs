using System;
using Cynora.Utils;

namespace Cynora.PushNotifications
{
    /// <summary>
    /// Platform-neutral base. Subclasses report outcomes through the virtual On... methods, which
    /// raise the matching events.
    /// </summary>
    public abstract class PushNotifications
    {
        public abstract void RegisterForPushNotifications();

        public abstract void CheckForNotifications();

        public abstract bool IsNotificationEnabled();

        /// <summary>
        /// Occurs when did complete iphone notification registration.
        /// </summary>
        public event Action<string> RegistrationSuccess;
        
        /// <summary>
        /// Occurs when did fail to complete iphone notification registration.
        /// </summary>
        public event Action<string> RegistrationFailure;

        /// <summary>
        /// Occurs when remote notifications package received.
        /// </summary>
        public event Action<string, bool> NotifcationReceived;
        
        /// <summary>
        /// Invoke <see cref="RegistrationSuccess"/> event.
        /// </summary>
        public virtual void OnDidRegisterForPushNotifications(string deviceToken){
            // The token may be null, as the Android subclass passes null.
            DelegateUtils.SafeInvokeHandlers(RegistrationSuccess, deviceToken);
        }
        
        /// <summary>
        /// Invoke <see cref="RegistrationFailure"/> event.
        /// </summary>
		public virtual void OnDidFailToRegisterForPushNotifications(string errorMessage){
            // Raises RegistrationFailure with the error text as given.
            DelegateUtils.SafeInvokeHandlers(RegistrationFailure, errorMessage);
		}

        /// <summary>
        /// Invoke <see cref="NotifcationReceived"/> event.
        /// </summary>
		public virtual void OnDidReceivePushNotification(string notificationMessage, bool causedAppStart){
            // Passes the message and the causedAppStart flag through unchanged.
            DelegateUtils.SafeInvokeHandlers(NotifcationReceived, notificationMessage, causedAppStart);
		}
    }
}
