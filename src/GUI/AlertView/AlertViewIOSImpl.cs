/*
 * Forwards alert calls to native functions linked into the app itself, which P/Invoke reaches
 * through the "__Internal" library name. SetAlertViewGameObjectListener passes a game object name
 * to the native side, and the two Init overloads hand the title, message and one or two button
 * labels to separate native entry points unchanged.
 */
using System.Runtime.InteropServices;

namespace Cynora.GUI.AlertView
{
	public class AlertViewIOSImpl
	{	
		public AlertViewIOSImpl()
		{
		}

		public void SetAlertViewGameObjectListener(string name)
		{
			alert_view_set_listener_game_object(name);
		}
		
		[DllImport ("__Internal")]
		private static extern void alert_view_set_listener_game_object(string goName);
		
		public void Init (string title, string message, string buttonOneTitle)
		{
			alert_view_init_one_button(title, message, buttonOneTitle);
		}
		
		[DllImport ("__Internal")]
		private static extern void alert_view_init_one_button(string title, string message, string buttonOneTitle);
		
		public void Init (string title, string message, string buttonOneTitle, string buttonTwoTitle)
		{	
			alert_view_init_two_button(title, message, buttonOneTitle, buttonTwoTitle);
		}
		
		[DllImport ("__Internal")]
		private static extern void alert_view_init_two_button(string title, string message, string buttonOneTitle, string buttonTwoTitle);
	}
}
