/*
 * Drives a bow model's animation, sound and sight pins from archer messages. On enable it loads
 * the bow's data by id, subscribes to archer state and zoom messages, clears the audio clip and
 * hides the pins, and on disable it unsubscribes. A state change plays the draw animation forward
 * or backward, or the release animation, with matching sounds. Zooming shows as many pins as the
 * bow's upgraded count allows.
 */
using UnityEngine;

namespace Cynora.ProjectZ
{
	public class BowController : MonoBehaviour 
	{
		private const string DRAW_ANIMATION = "Draw";
		private const string RELEASE_ANIMATION = "Release";
	
	    public string 			bowId;
		public Transform 		arrowModel;
		public AudioClip 		arrowDrawClip;
		public AudioClip 		arrowReleasClip;
		public Renderer 		myRenderer;
		public GameObject[] 	bowSightPins;

		[HideInInspector]
		public Bow				bowData;
		
		private Animation 		myAnimation;
		private AudioSource 	audioSource;

		private bool showBowSightPins;
		
			
		private void OnEnable()
		{
			myAnimation = GetComponent<Animation>();	

			bowData = BowShop.Instance.GetBow (bowId);

			Messenger.AddListener <ArcherState> ("ArcherStateChanged", OnArcherStateChanged);

			Messenger.AddListener <bool> ("ArcherZoomStateChanged", OnArcherZoom);

			audioSource 		= GetComponent<AudioSource>();
			audioSource.clip 	= null;

			// The setter only refreshes the pins on a change, so this hides them only if they were
			// shown before the last disable.
			ShowBowSightPins = false;
		}
		
	
		// Use this for initialization
		protected void Start () 
		{
			GameObject.DontDestroyOnLoad (gameObject.gameObject);
		}

		private bool ShowBowSightPins
		{
			get
			{
				return showBowSightPins;
			}

			set
			{
				if (showBowSightPins != value)
				{
					showBowSightPins = value;
					UpdateBowSightPins();
				}
			}
		}

		private void OnArcherStateChanged(ArcherState newState)
		{
			if (newState == ArcherState.DRAWING)
			{
				// The speed is reset because relaxing leaves it at -1.
				myAnimation[DRAW_ANIMATION].speed = 1;
				myAnimation.Play(DRAW_ANIMATION);

				audioSource.clip = arrowDrawClip;
				audioSource.Play();
			}
			else if(newState == ArcherState.RELAXING)
			{
				// A speed of -1 runs the draw animation backwards to relax the bow.
				myAnimation[DRAW_ANIMATION].speed = -1;
				myAnimation.Play(DRAW_ANIMATION);
			}
			else if (newState == ArcherState.RELEASING)
			{
				myAnimation.Play(RELEASE_ANIMATION);

				// The draw sound is stopped before the clip is swapped.
				audioSource.Stop();
				audioSource.clip = arrowReleasClip;
				audioSource.Play();
			}
		}

		private void OnArcherZoom(bool zoom)
		{
			ShowBowSightPins = zoom;
		}

		private void OnDisable()
		{
			Messenger.RemoveListener <ArcherState> ("ArcherStateChanged", OnArcherStateChanged);

			Messenger.RemoveListener <bool> ("ArcherZoomStateChanged", OnArcherZoom);
		}

		private void UpdateBowSightPins()
		{
			int pinsPowerUpgraded = bowData.BowSight.Pins.Current;

			// The count is clamped to the pins that exist: an upgraded count of 5 on a bow with 3
			// pins logs an error and shows 3.
			if (pinsPowerUpgraded > bowSightPins.Length)
			{
				string message = string.Format("Mismatch between no of bowsight pins supported ({0}) and upgraded no ({1}) for bow {2} "
				                               ,bowSightPins.Length
				                               ,pinsPowerUpgraded
				                               ,bowData.Name);

				Debug.LogError (message);
				pinsPowerUpgraded = bowSightPins.Length;
			}

			// Every pin is hidden first, so pins beyond a lower count or left from a past zoom
			// don't stay visible.
			for (int index = 0; index < bowSightPins.Length; index++)
			{
				bowSightPins[index].SetActive(false);
			}

			if (ShowBowSightPins)
			{
				for (int index = 0; index < pinsPowerUpgraded; index++)
				{
					bowSightPins[index].SetActive(true);
				}
			}
		}
	}
}
