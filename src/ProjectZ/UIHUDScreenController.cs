/*
 * Drives the single-player in-game HUD by listening to Messenger events for mission start, arrow
 * release, zombie hits and deaths, zoom, kill-cam end and app pause/resume, and updating labels,
 * the pause button and floating text over zombies. Mission-start and zoom listeners are added in
 * Awake and the zombie-death listener in Start, while the rest are added in OnEnable and removed
 * in OnDisable, so only the latter follow the screen's active state. Headshot text and health bars
 * are spawned under HUDRoot.go and follow a zombie transform through camera2D, and OnDisable
 * deletes them. Pausing hides this object and shows the pause panel, and ResumeGame runs a
 * three-second countdown before resuming the GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cynora.Behaviours;

namespace Cynora.ProjectZ
{

public class UIHUDScreenController : MonoBehaviour
{
	public GameObject prefabHUDText;
	public GameObject prefabHealthHUD;

	public Camera camera2D;

	public UIPanel panZombieInfoHUD;

	public UILabel lbCapacity;
	public UILabel lbZombieCount;
	public UILabel lbCounter;

	public UIWidget wdtParent;
	public UIWidget wdtArrowCount;
	public UIWidget wdtCoarseControls;

	public UISprite sprtPauseButton;

	public UIControlsIntroduction controlsIntroduction;

    /// <summary>
    /// Every text object made by GetNextHUDText is appended here; the list is only cleared in
    /// OnDisable, after the objects themselves are deleted.
    /// </summary>
    private List<GameObject> HUDTextList = new List<GameObject>();

	private UIRootController uiRootController;

    private int headshotCount;
    private int arrowsLeft;

	/// <summary>
	/// Remaining zombies for the "remaining/total" label; it is decremented only while above zero,
	/// so the unsigned value never wraps.
	/// </summary>
	private uint zombieCount;
	private uint totalZombieCount;
	
	/// <summary>
	/// Set on enable and cleared by kill-cam end or disable; the zoom handler ANDs it with "not
	/// zoomed", so after the kill cam the button cannot come back.
	/// </summary>
	private bool shouldShowPauseButton;

	private ArcherController archerController;

	private GameManager gameManager;
	
	void Awake(){

		// These are registered once per component and are not removed in OnDisable, so they keep
		// firing while the HUD is hidden.
		Messenger.AddListener<MissionStartEventArgs>("MissionStarted", OnMissionStart);
		Messenger.AddListener<bool>("ArcherZoomStateChanged", OnArcherZoomStateChange);

    } 

	void OnEnable() {

		Messenger.Broadcast<string>("ScreenEnabled", ScreenCode.HUDScreen.FriendlyName);

		Messenger.AddListener("ArrowReleased", OnArrowRelease);
		
		Messenger.AddListener<Transform, float, ZombiePart>("OnZombieHit", OnZombieHit);

		Messenger.AddListener("AppPaused", OnAppPause);

		Messenger.AddListener("AppResumed", OnAppResume);

		Messenger.AddListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);

		sprtPauseButton.gameObject.SetActive(true);
		
		uiRootController = UnityPersistentSingleton<UIRootController>.Instance;

		gameManager = UnityPersistentSingleton<GameManager>.Instance;

		// During the TAP_THE_SCREEN tutorial step the controls introduction is shown and the
		// joystick children and arrow count are hidden; in any other state it is the reverse.
		if(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState == TutorialState.TAP_THE_SCREEN)
		{
			controlsIntroduction.enabled = true;
			SetJoystickState(false);
			wdtArrowCount.gameObject.SetActive(false);
		}
		else
		{
			controlsIntroduction.enabled = false;
			SetJoystickState(true);
			wdtArrowCount.gameObject.SetActive(true);
		}

		wdtCoarseControls.gameObject.SetActive(true);

		panZombieInfoHUD.gameObject.SetActive(true);

		// One headshot text is created and deactivated right away; it stays hidden under HUDRoot
		// and in HUDTextList until OnDisable deletes it.
		GameObject hudText = GetNextHUDText();
		hudText.GetComponent<HUDText>().Add(Localization.Get("HEADSHOT"),Color.cyan,1.0f, 10);
		hudText.gameObject.SetActive(false);

		shouldShowPauseButton = true;
	}

	void OnDisable() {


		// Cancels pending DisableHUDText waits and a running resume countdown; a countdown stopped
		// here never reaches GameManager.ResumeGame.
		StopAllCoroutines();		

		// Removes every child of HUDRoot, including health bars still waiting on their two-second
		// destroy, not only the entries in HUDTextList.
		TransformExtensions.DeleteAllChildren(HUDRoot.go.transform);
		HUDTextList.Clear();
		
		panZombieInfoHUD.gameObject.SetActive(false);
		
		shouldShowPauseButton = false;
		sprtPauseButton.gameObject.SetActive(false);

		wdtCoarseControls.gameObject.SetActive(false);

		Messenger.Broadcast<string>("ScreenDisabled", ScreenCode.HUDScreen.FriendlyName);
		
		Messenger.RemoveListener("ArrowReleased", OnArrowRelease);
		
		Messenger.RemoveListener<KillCamOptions>("KillCamEnd", OnKillCamEnd);
		
		Messenger.RemoveListener<Transform, float, ZombiePart>("OnZombieHit", OnZombieHit);

		Messenger.RemoveListener("AppPaused", OnAppPause);

		Messenger.RemoveListener("AppResumed", OnAppResume);
	}

	void Start()
	{
		// Added in Start, so it is registered once and deaths keep updating the count while the
		// screen is disabled.
		Messenger.AddListener<GameObject, ZombieType, ZombiePart>("ZombieDead", OnZombieDeath);

		ShowHumanMarker();
	}

	private void ShowHumanMarker()
	{

	}
	
	private void SetLabelTexts() {
		// Reads the live count from the archer found at mission start; archerController is null
		// until the first MissionStarted.
		lbCapacity.text = archerController.arrowsLeft.ToString();
	}

	private void SetJoystickState(bool isEnabled)
	{
		// Only the first object tagged Controls is used, and nothing happens if none exists; its
		// direct children are toggled, not the parent itself.
		GameObject joystickParent = GameObject.FindGameObjectWithTag(Tags.Controls);
		
		if(!joystickParent)
		{
			return;
		}

		for (int i = 0; i < joystickParent.transform.childCount; i++) {
			joystickParent.transform.GetChild(i).gameObject.SetActive(isEnabled);
        }
	}
	
	
	private void ShowZombieHeadShotHUD(Transform target) {

		// Without a HUD root, this removes the controller component (not its GameObject) and shows
		// nothing.
		if(HUDRoot.go == null){
			Destroy(this);
			return;

		}

		// GetNextHUDText already added the UIFollowTarget that GetComponent finds here; it keeps
		// the text over the zombie as seen through camera2D.
		GameObject headshotHUDText = GetNextHUDText();
		
		HUDText hudText = headshotHUDText.GetComponentInChildren<HUDText>();
		
		UIFollowTarget followTarget = headshotHUDText.GetComponent<UIFollowTarget>();
		
		followTarget.target = target;
		followTarget.uiCamera = camera2D;
			
		hudText.Add(Localization.Get("HEADSHOT"),Color.cyan,1.0f, 10);

		// The text object is deactivated after 4.5 seconds but stays under HUDRoot and in the list
		// until OnDisable.
		StartCoroutine( DisableHUDText(hudText.gameObject) );
	}

	private void ShowZombieHealth(Transform target, float maxHealth, float currentHealth)
	{
		// Health bars are not tracked in HUDTextList; only the object holding HUDHealth is
		// destroyed after two seconds, which is HUDHealthGO only if the component sits on its
		// root.
		GameObject HUDHealthGO = NGUITools.AddChild(HUDRoot.go, prefabHealthHUD);
		
		HUDHealthGO.layer = LayerMask.NameToLayer("2D UI");
		
		HUDHealth hudHealth = HUDHealthGO.GetComponentInChildren<HUDHealth>();

		UIFollowTarget followTarget = HUDHealthGO.AddComponent<UIFollowTarget>();

		followTarget.target = target;
		followTarget.uiCamera = camera2D;

		hudHealth.Add(maxHealth, currentHealth, 1.0f);

		Destroy(hudHealth.gameObject,2.0f);
	}

	private GameObject GetNextHUDText() {

		GameObject textGO = (GameObject)NGUITools.AddChild(HUDRoot.go,prefabHUDText);
		textGO.layer = LayerMask.NameToLayer("2D UI");
		HUDTextList.Add(textGO);

		textGO.AddComponent<UIFollowTarget>();

		return textGO;
	}

	private IEnumerator DisableHUDText(GameObject mHealth)
	{
		yield return new WaitForSeconds(4.5f);
		mHealth.gameObject.SetActive(false);
	}


	void OnPauseButtonPress()
	{
		if(UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled){
			Kamcord.Pause();
		}

		// Deactivating first runs OnDisable, so HUD children are deleted and listeners removed
		// before the pause panel appears.
		this.gameObject.SetActive(false);

		uiRootController.panGamePauseScreen.gameObject.SetActive(true);
	}

	private void OnZombieDeath(GameObject zombie, ZombieType zombieType, ZombiePart damagedPart)
	{
		// At zero further deaths are ignored; e.g. with 10 total, three deaths show "7/10".
		if(zombieCount > 0)
		{
			zombieCount--;
			lbZombieCount.text = zombieCount.ToString() + "/" + totalZombieCount.ToString();
		}
	}


	void OnMissionStart(MissionStartEventArgs e) {
		
		archerController = FindObjectOfType(typeof(ArcherController)) as ArcherController;

		// The mission's count sets both remaining and total, so the label starts as e.g. "12/12".
		zombieCount = gameManager.lastMission.ZombieCount;
		totalZombieCount = zombieCount;
		lbZombieCount.text = zombieCount.ToString() + "/" + totalZombieCount;

		// Capacity comes from the loadout at mission start; later updates read the archer's
		// arrowsLeft.
		lbCapacity.text = Loadout.Instance.CurrentBow.Quiver.Capacity.Current.ToString();	
	}

	public void ResumeGame()
	{
		StartCoroutine("ResumeGameAfterDelay");
	}
	
	void OnZombieHit(Transform transform, float health, ZombiePart zombiePart)
	{
		// The transform is expected to be a child of the zombie root holding
		// ZombieLegacyController; hits on dead zombies show nothing, head hits show text, and
		// other parts show a bar using InitialHealth as the maximum.
		if (transform.parent.gameObject.GetComponent<ZombieLegacyController>().Alive){
			if(zombiePart == ZombiePart.Head){
				ShowZombieHeadShotHUD(transform);
			}else{
				float maxHealth = transform.parent.gameObject.GetComponent<ZombieLegacyController>().InitialHealth;
				ShowZombieHealth(transform,maxHealth,health);
			}


		}
	}

	void OnArrowRelease(){
		lbCapacity.text = archerController.arrowsLeft.ToString();
	}

	void OnArcherZoomStateChange(bool zoom)
	{
		// Outside the tutorial step the button shows only when not zoomed and still allowed;
		// inside it, the button is left as it is.
		if(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState != TutorialState.TAP_THE_SCREEN)
		{
			sprtPauseButton.gameObject.SetActive(shouldShowPauseButton && !zoom);
		}	
	}
	
	void OnKillCamEnd(KillCamOptions options)
	{
		// The button stays hidden for the rest of this enable; audio from AudioManager and from
		// the AudioSource on UIRootController is stopped.
		shouldShowPauseButton = false;
		
		sprtPauseButton.gameObject.SetActive(false);

		UnityPersistentSingleton<AudioManager>.Instance.Stop();
		UnityPersistentSingleton<UIRootController>.Instance.GetComponent<AudioSource>().Stop();
	}

	void OnAppPause()
	{
		if(UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled){
			Kamcord.Pause();
		}
	}

	void OnAppResume()
	{

		if(UnityPersistentSingleton<KamcordSettings>.Instance.IsKamcordEnabled){
			Kamcord.Resume();
		}

		// Outside the tutorial step, returning to the app sends the player to the pause panel
		// instead of continuing play.
		if(UnityPersistentSingleton<TutorialManager>.Instance.CurrentTutorialState != TutorialState.TAP_THE_SCREEN)
		{
			gameObject.SetActive(false);

			uiRootController.panGamePauseScreen.gameObject.SetActive(true);
		}
	}

	IEnumerator ResumeGameAfterDelay()
	{
		// Gameplay widgets hide while the counter shows 3, 2 and 1, one second each, so play
		// resumes about three seconds after ResumeGame.
		wdtParent.gameObject.SetActive(false);
		lbCounter.gameObject.SetActive(true);

		int numbersLeft = 3;
		
		while(numbersLeft > 0)
		{
			lbCounter.text = numbersLeft.ToString();
			yield return new WaitForSeconds(1);
			numbersLeft--;
		}

		wdtParent.gameObject.SetActive(true);
		lbCounter.gameObject.SetActive(false);

		// The zombie panel was hidden by OnDisable, so it is re-shown and both labels rebuilt once
		// the game resumes.
		UnityPersistentSingleton<GameManager>.Instance.ResumeGame();

		panZombieInfoHUD.gameObject.SetActive(true);
		
		lbZombieCount.text = zombieCount.ToString() + "/" + totalZombieCount;
		
        SetLabelTexts();
	}
}
}
