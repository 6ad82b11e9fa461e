/*
 * Shows an NGUI alert with one, two or three buttons by instantiating one of four prefabs under
 * this persistent singleton and passing the title and button labels to the AlertViewController on
 * the new object. Each Init overload picks the prefab by button count, and for two buttons also by
 * title length, then stores the caller's delegate. A click later arrives through
 * OnButtonClickRecieved, which hands the button index to that delegate, so Init must run before
 * any click is reported.
 */
using UnityEngine;
using System;




namespace Cynora.GUI.AlertView
{
	public class AlertView : Cynora.Behaviours.UnityPersistentSingleton<AlertView> 
	{
		public delegate void OnButtonClick(int buttonIndex);

		public GameObject prefabOneBtnAlertView;
		public GameObject prefabTwoBtnAlertView;
		public GameObject prefabThreeBtnAlertView;
		public GameObject prefabTwoBtnAlertViewLarge;
		
		/// <summary>
		/// Each Init call replaces this callback; while it is null, reported clicks are dropped.
		/// </summary>
		private OnButtonClick onButtonClick;
		
		private AlertViewController impl;

		protected override void Awake ()
		{
			base.Awake ();
		}

		public AlertView () 
		{
		}

		public void Init (string title, OnButtonClick method, string buttonOneTitle, string buttonTwoTitle) 
		{
			// Titles longer than 40 characters use the large prefab: a 41-character title goes
			// large, a 40-character one does not, and a null title throws here.
			if(title.Length > 40)
			{
				impl = CreateTwoBtnAlertViewLarge();
			}
			else
			{
				impl = CreateTwoBtnAlertView();
			}
	
			this.onButtonClick = method;
			impl.Init(title, buttonOneTitle, buttonTwoTitle);
		}

		public void Init (string title, OnButtonClick method, string buttonOneTitle) 
		{
			impl = CreateOneBtnAlertView();
			this.onButtonClick = method;
			impl.Init(title, buttonOneTitle);
		}
		
		public void Init (string title, OnButtonClick method, string buttonOneTitle, string buttonTwoTitle, string buttonThreeTitle) 
		{
			impl = CreateThreeBtnAlertView();
			this.onButtonClick = method;
			impl.Init(title, buttonOneTitle, buttonTwoTitle, buttonThreeTitle);
		}

		/// <summary>
		/// The index arrives as text and Convert.ToInt32 parses it, so "2" gives 2, a null string
		/// gives 0 and non-numeric text throws FormatException.
		/// </summary>
		public void OnButtonClickRecieved (string buttonIndex)
		{
			if( this.onButtonClick != null )
			{
				this.onButtonClick( Convert.ToInt32(buttonIndex) );
			}
		}
		
		public void OnButtonClickRecieved (int buttonIndex)
		{
			if( this.onButtonClick != null )
			{
				this.onButtonClick( Convert.ToInt32(buttonIndex) );
			}
		}

		private AlertViewController CreateOneBtnAlertView()
		{				
			// AddChild instantiates the prefab under this object; if the prefab has no
			// AlertViewController the result is null and the caller's impl.Init throws.
			GameObject go = (GameObject)NGUITools.AddChild(this.gameObject, this.prefabOneBtnAlertView);
			AlertViewController alertUIView = go.GetComponent<AlertViewController>();
			return alertUIView;
		}
		
		private AlertViewController CreateTwoBtnAlertView()
		{				
			GameObject go = (GameObject)NGUITools.AddChild(this.gameObject, this.prefabTwoBtnAlertView);
			AlertViewController alertUIView = go.GetComponent<AlertViewController>();
			return alertUIView;
		}
		
		private AlertViewController CreateTwoBtnAlertViewLarge()
		{				
			GameObject go = (GameObject)NGUITools.AddChild(this.gameObject, this.prefabTwoBtnAlertViewLarge);
			AlertViewController alertUIView = go.GetComponent<AlertViewController>();
			return alertUIView;
		}
		
		private AlertViewController CreateThreeBtnAlertView()
		{				
			GameObject go = (GameObject)NGUITools.AddChild(this.gameObject, this.prefabThreeBtnAlertView);
			AlertViewController alertUIView = go.GetComponent<AlertViewController>();
			return alertUIView;
		}

		/// <summary>
		/// Builds an alert root in code instead of from a prefab: a child object with a fully
		/// transparent UIPanel and a new AlertViewController, at unit scale; unlike Init it sets no
		/// labels and stores no callback.
		/// </summary>
		public AlertViewController CreateAlertView()
		{
			GameObject rootObject = new GameObject("_UIAlertView");
			rootObject.layer = 8;
			rootObject.transform.parent = this.gameObject.transform;
			rootObject.transform.localScale = Vector3.one;
			
			var backPanel = rootObject.AddComponent <UIPanel>();
			backPanel.alpha = 0f;
			backPanel.depth = 100;
			
			var alertUIView = rootObject.AddComponent<AlertViewController>();
			
			return alertUIView;
		}
	}
}
