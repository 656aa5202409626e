/*
 * Acts as the single persistent scene controller. It loads the "ui" level additively when it is
 * absent, then subscribes to the UIController's events and turns button, toggle and skin choices
 * into GlobalStat changes, UI state changes and level loads. Update polls device orientation and
 * forwards a new one to the UI and to any GameController. Every three seconds it also re-enables
 * ads once their disabled period has passed. Play Games sign-in is tried at startup, and rewards
 * from claimed quest milestones are parsed into days without ads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using GooglePlayGames;
using GooglePlayGames.BasicApi.Quests;

namespace SoliterPack
{
	//this class serves as main level controller
	//it constructs ui level manages game state and provides basic access to game data and static stuff
	public class SceneController : MonoBehaviour
	{		
		/// <summary>
		/// Null until InitUI finds it after the UI level is loaded; the handlers are subscribed
		/// only from that point on.
		/// </summary>
		private UIController uiController;
		/// <summary>
		/// Time of the last ad-timer check, which limits that check to once every three seconds.
		/// </summary>
		private float updateTime = 0f;
		/// <summary>
		/// Time of the last orientation change; new orientations are ignored for 0.8 seconds after
		/// it.
		/// </summary>
		private float orientationChangedTime = 0f;

		private bool paused = false;
		
		private void Awake()
		{
			// A controller kept from an earlier level is still alive when a new level brings its
			// own, so the newcomer removes its own component and skips setup.
			SceneController[] controllers = GameObject.FindObjectsOfType<SceneController>();
			
			if(controllers.Length > 1)
			{
				Destroy(this);
				return;
			}
			
			// Keeps this controller across level loads; UI setup then continues over several
			// frames in InitUI.
			DontDestroyOnLoad(this);
			StartCoroutine(InitUI());
		}

		/// <summary>
		/// On the first enable uiController is still null, so InitUI does the subscribing; this
		/// branch only re-subscribes after a disable and re-enable.
		/// </summary>
		private void OnEnable()
		{ 
			//UI events subscription
			if(uiController)
			{
				uiController.ButtonPressedEvent 		+= UIButtonHandler;
				uiController.GameButtonPressedEvent 	+= GameButtonHandler;
				uiController.CardButtonPressedEvent 	+= CardButtonPressedHandler;
				uiController.SettingsToggleChangedEvent += SettingsChangedHandler;
				uiController.SkinButtonPressedEvent 	+= SkinChangeHandler;
			}
		}
		
		/// <summary>
		/// Unsubscribing stops a disabled controller from receiving UI events, and GlobalStat is
		/// saved on each disable.
		/// </summary>
		private void OnDisable()
		{
			//UI events unsubscriptions
			if(uiController)
			{
				uiController.ButtonPressedEvent 		-= UIButtonHandler;
				uiController.GameButtonPressedEvent 	-= GameButtonHandler;
				uiController.CardButtonPressedEvent 	-= CardButtonPressedHandler;
				uiController.SettingsToggleChangedEvent -= SettingsChangedHandler;
				uiController.SkinButtonPressedEvent 	-= SkinChangeHandler;
			}			
			
			GlobalStat.Save();
		}
		
		private void Update()
		{
			// A change is applied only while rotation is not paused, when the reading differs from
			// the cached orientation and 0.8 seconds have passed since the last change, so rapid
			// readings give at most one change.
			if(!paused)
				if(Input.deviceOrientation != GlobalStat.cashedOrientation && 
					Time.time - orientationChangedTime > 0.8f)
				{
					DeviceOrientation newOrientation = Input.deviceOrientation;
					
					// Only the four upright orientations are applied; face-up, face-down and
					// unknown readings keep the current layout.
					switch(newOrientation)
					{
						case DeviceOrientation.LandscapeRight:
						case DeviceOrientation.LandscapeLeft:
						case DeviceOrientation.Portrait:
						case DeviceOrientation.PortraitUpsideDown:
							SetSceneOrientation(newOrientation);
							
							break;
					}
				}
			
			if (Time.time - updateTime > 3f)
			{
				updateTime = Time.time;
				
				// Utils.GetTime gives the current time in whole seconds from DateTime.Now ticks;
				// ads come back once that time exceeds adDisabledTime.
				if (!GlobalStat.adsEnabled && Utils.GetTime() > GlobalStat.adDisabledTime)
				{
					GlobalStat.EnableAds();
				}
			}
		}
		
		//invoked when device orientation is changed
		private void SetSceneOrientation(DeviceOrientation orientation)
		{	
			// The UI, and the GameController if a game level is loaded, update their layout before
			// the screen is locked to the matching orientation.
			uiController.SetOrientation(orientation);
			
			GameController gameController = GameObject.FindObjectOfType<GameController>();
			
			if(gameController)
			{
				gameController.SetOrientation(orientation);
			}
			
			switch(orientation)
			{
				case DeviceOrientation.LandscapeRight:
					Screen.orientation = ScreenOrientation.LandscapeRight;
					break;
				case DeviceOrientation.LandscapeLeft:
					Screen.orientation = ScreenOrientation.LandscapeLeft;
					break;
				case DeviceOrientation.Portrait:
					Screen.orientation = ScreenOrientation.Portrait;
					break;
				case DeviceOrientation.PortraitUpsideDown:
					Screen.orientation = ScreenOrientation.PortraitUpsideDown;
					break;
			}

			// Recording the time and caching the new orientation stop Update from applying the
			// same change again and start the 0.8-second hold.
			orientationChangedTime = Time.time;
			GlobalStat.cashedOrientation = orientation;
		}
		
		private void SkinChangeHandler(string skinId)
		{
			// The chosen skin waits in skinToSet and is copied into cardSkin only when the preview
			// is accepted.
			uiController.InitCardsPreview(skinId);
			GlobalStat.skinToSet = skinId;
			uiController.OpenState(UIController.State.SkinPreview);
		}
		
		//handles ui settings toggle change
		private void SettingsChangedHandler(bool changedValue, string toggleId)
		{
			// Toggles take effect in GlobalStat at once but are not saved here; the settings
			// card's accept saves them and its cancel reloads the stored values.
			switch(toggleId)
			{
				case "sound":
					GlobalStat.sound = changedValue;
					break;
				
				case "music":
					GlobalStat.music = changedValue;				

					if(GlobalStat.music)
					{
						MusicManager.Play();
					}
					else
					{
						MusicManager.Stop();
					}
					
					break;
					
				case "autoComplete":
					GlobalStat.autoComplete = changedValue;
					break;
			}			
		}
		
		//handles ui card buttons press events
		//all cards are buttons
		private void CardButtonPressedHandler(string cardId, string buttonId)
		{
			switch(cardId)
			{
				case "rules":
					switch(buttonId)
					{
						case "next":
							GlobalStat.rulesPage++;
							uiController.RulesUpdatePage();
							break;
						case "prev":
							GlobalStat.rulesPage--;
							uiController.RulesUpdatePage();
							break;
					}
					break;
					
				case "newShuffle":
					switch(buttonId)
					{
						case "accept":
							// Accepting a switch away from an unfinished game resets and saves the
							// win streak before loading the game stored by GameButtonHandler.
							GlobalStat.winsInARow = 0;
							GlobalStat.Save();
							
							uiController.OpenDefault();
							
							LoadGame(GlobalStat.gameToLoad);
							
							break;
						case "cancel":
							uiController.OpenDefault();						
							break;		
					}
					break;
					
				case "victory":
					switch(buttonId)
					{
						case "newGame":
							// Reloads the level that is currently loaded.
							Application.LoadLevel(Application.loadedLevel);
							break;
						case "otherGame":
							uiController.OpenState(UIController.State.Games);							
							break;
						case "share":
							// The store links are appended to the localized pattern before
							// formatting; then the seed, the localized game name and the score are
							// passed as format arguments in that order.
							UM_ShareUtility.ShareMedia ("ShareTo..", string.Format(LocalizationManager.GetString("shareString") + " iTunes: "+LocalizationManager.iosLink+" Google Play: "+LocalizationManager.androidLink, GlobalStat.gameSeed, LocalizationManager.GetGameName(GlobalStat.currentGameId), GlobalStat.score));
							break;
					}
					break;		
					
				case "settings":
					switch(buttonId)
					{
						case "cancel":
							// Cancel discards the live toggle changes by reloading the saved
							// settings, then starts or stops music to match the restored flag.
							GlobalStat.LoadSettings();

							if(GlobalStat.music)
							{
								MusicManager.Play();
							}
							else
							{
								MusicManager.Stop();
							}
							
							uiController.OpenDefault();
							
							break;
						case "accept":
							GlobalStat.SaveSettings();
							
							uiController.OpenDefault();
							
							break;							
					}
					break;
				
				case "preview":
					switch(buttonId)
					{
						//leave last skin
						case "cancel":
							break;
						//update current skin
						case "accept":
							// When a game is loaded, each Card found has its back and face sprites
							// reloaded, so the new skin shows without reloading the level.
							GlobalStat.cardSkin = GlobalStat.skinToSet;
							GlobalStat.SaveSettings();
							
							if(GlobalStat.currentGameId != string.Empty)
							{
								Card[] cards = GameObject.FindObjectsOfType<Card>();
								foreach(Card card in cards)
								{
									card.transform.FindChild("back").GetComponent<SpriteRenderer>().sprite = CardUtils.LoadCardBack();
									card.transform.FindChild("face").GetComponent<SpriteRenderer>().sprite = CardUtils.LoadCardFace(card.name);
								}
							}
							
							break;									
					}
					
					//select skin in ui
					uiController.OpenState(UIController.State.Skins);
					break;
				
				case "login":

					switch(buttonId)
					{
						case "cancel":
							// With no game loaded the games list opens; otherwise the drawer
							// reopens over the game.
							if(GlobalStat.currentGameId == string.Empty)
							{
								uiController.OpenState(UIController.State.Games);
							}
							else
							{
								uiController.OpenDefault();
								uiController.OpenDrawer();
							}
							break;
						case "accept":
							// The sign-in result is only logged; the UI returns to the drawer
							// without waiting for it.
							Social.localUser.Authenticate((bool success) => {
																									Debug.Log(success ? "Authentication success" : "Authentication failed");
							});
							uiController.OpenDefault();
							uiController.OpenDrawer();
							break;									
					}
					// Whichever login button was pressed, a due promo is checked for afterwards.
					OpenDuePromo();
					break;					
			
				case "shuffle":
					
					switch(buttonId)
					{
						case "cancel":
							uiController.OpenDefault();
							uiController.OpenDrawer();
							break;
						case "deal":							
							// The seed typed on the shuffle card is stored and flagged with
							// seedSet; with no game loaded, the player first picks one from the
							// games list.
							GlobalStat.gameSeed = uiController.GetGameSeed();
							GlobalStat.seedSet = true;
							
							if(GlobalStat.currentGameId == string.Empty)
							{
								uiController.OpenState(UIController.State.Games);
							}
							else
							{
								GlobalStat.gameToLoad = GlobalStat.currentGameId;
								LoadGame(GlobalStat.gameToLoad);								
							}
							break;							
					}
					break;
				
				case "defeat":
					switch(buttonId)
					{
						case "cancel":
							uiController.OpenDefault();
							break;
						case "accept":
							GlobalStat.gameToLoad = GlobalStat.currentGameId;
							LoadGame(GlobalStat.gameToLoad);
							break;									
					}					
					break;
					
				case "iosInapp":
					switch(buttonId)
					{
						case "3month":
							break;
						case "6month":
							break;
						case "12month":
							break;
					}
					
					// Any button on this card closes it to the default state.
					uiController.OpenDefault();					
					
					break;
				case "spiderAlert":
					uiController.OpenDefault();
					break;
				case "promo":

					switch(buttonId)
					{
						case "accept":
							// Starts the no-ads purchase and closes the promo without waiting for
							// the purchase result.
							BillingController.instance.Purchase(BillingController.NO_ADS);
							uiController.OpenDefault();
							break;
						case "cancel":
							uiController.OpenDefault();
							break;									
					}					
					break;
			}
		}
		
		//loads ui level if needed
		private IEnumerator InitUI()
		{
			// The UI lives in its own level, which is loaded additively only when no UIHolder
			// exists yet.
			UIHolder holder = GameObject.FindObjectOfType<UIHolder>();
			
			if(holder == null)
			{
				AsyncOperation loading  = Application.LoadLevelAdditiveAsync("ui");
				
				
				// Waiting until the async load is done ensures the UIController below can be
				// found.
				while(!loading.isDone)
				{
					yield return null;
				}
			}
			
			// Subscription happens here because uiController was still null when OnEnable first
			// ran.
			uiController = GameObject.FindObjectOfType<UIController>();
			uiController.ButtonPressedEvent 		+= UIButtonHandler;
			uiController.GameButtonPressedEvent 	+= GameButtonHandler;
			uiController.CardButtonPressedEvent 	+= CardButtonPressedHandler;
			uiController.SettingsToggleChangedEvent += SettingsChangedHandler;
			uiController.SkinButtonPressedEvent 	+= SkinChangeHandler;
			
			// A device lying flat or not yet reporting gives no usable orientation, so portrait is
			// used and the screen is forced to match.
			DeviceOrientation deviceOrientation = Input.deviceOrientation;
			
			//if device orientation was unable to determine set it to portrait
			switch(deviceOrientation)
			{
				case DeviceOrientation.LandscapeRight:
				case DeviceOrientation.LandscapeLeft:
				case DeviceOrientation.Portrait:
				case DeviceOrientation.PortraitUpsideDown:
					break;
				default:
					deviceOrientation = DeviceOrientation.Portrait;
					Screen.orientation = ScreenOrientation.Portrait;
					break;
			}
			
			uiController.SetOrientation(deviceOrientation);
			// Caching the starting orientation stops Update from treating it as a change.
			GlobalStat.cashedOrientation = deviceOrientation;
			
			uiController.InitTitle(string.Empty);
			uiController.HideTop();		
			
			uiController.OpenState(UIController.State.Games);
			
			//if not authenticated perform authentication procedure
			//the game can proceed untill the moment user required social functionality
			if(!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
			{
				// The true argument asks Play Games for silent sign-in; the callback can run after
				// the code below has already opened the games list.
				GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => {
				                                                                	Debug.Log(success ? "Authentication success" : "Authentication failed");						

					if(!success)
					{
						// After a failed sign-in, the login prompt appears only if loginDelay has
						// passed since the last prompt, and the saved loginTime keeps that gap
						// across launches. With a loginDelay of 600 and a last prompt 300 seconds
						// ago, the games list opens instead.
						if(Utils.GetTime() -  GlobalStat.loginTime > GlobalStat.Consts.loginDelay)
						{
							GlobalStat.loginTime = Utils.GetTime();
							GlobalStat.SaveSettings();
						
							//show login window if login was failed and the login delay has passed
							uiController.InitConfirmation("login");						
							uiController.OpenState(UIController.State.Confirmation);
						}
						else
						{
							uiController.OpenState(UIController.State.Games);
						}
					}
				
				}, true);
			}
			else
			{
				uiController.OpenState(UIController.State.Games);
			}

			// A promo due from the launch's interstitial opens over the games list, or once the
			// login prompt is closed.
			if(uiController.currentState == UIController.State.Games)
			{
				OpenDuePromo();
			}
		}

		/// <summary>
		/// A promo flagged by AdController opens once, and the flag is cleared so it does not open
		/// again.
		/// </summary>
		private void OpenDuePromo()
		{
			if(AdController.promoDue)
			{
				AdController.promoDue = false;
				uiController.OpenState(UIController.State.Promo);
			}
		}

		private void GameButtonHandler(string gameId)
		{			
			// Stored first so that the newShuffle confirmation can load this game after the player
			// accepts.
			GlobalStat.gameToLoad = gameId;
			
			// While a game is in progress, and not won, switching games needs a confirmation
			// because it resets the win streak.
			if(GlobalStat.currentGameId != string.Empty && !GlobalStat.victory)
			{		
				uiController.InitConfirmation("newShuffle");			
				uiController.OpenState(UIController.State.Confirmation);
			}
			else
			{
				LoadGame(GlobalStat.gameToLoad);
			}
		}
		
		//loading a generic level that serves as a widget for all games
		private void LoadGame(string gameId)
		{
			string levelName = GlobalStat.GetSceneName(gameId);
			
			// The UI is reset to its default state and titled with the game id before the level
			// load starts.
			uiController.OpenDefault();
			uiController.InitTitle(gameId);

			Application.LoadLevel(levelName);
			
			// Save runs while currentGameId still names the previous game, and Load runs after it
			// names the new one.
			GlobalStat.Save();
			GlobalStat.currentGameId = gameId;
			GlobalStat.Load();						
			
			GlobalStat.rules = LocalizationManager.GetRules(GlobalStat.currentGameId);
		}
		
		//pauses device rotation
		private void PauseRotation()
		{
 			// Stops orientation polling in Update and turns off autorotation in all four
 			// directions.
 			paused = true;
			Screen.autorotateToLandscapeLeft = false;				
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown  = false;
		}

		//unpauses device rotation
		private void UnpauseRotation()
		{
			paused = false;
			Screen.autorotateToLandscapeLeft = true;				
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown  = true;
		}
		
		//handle press of menu button on up bar
		private void UIButtonHandler(string buttonId)
		{
			switch(buttonId)
			{
				case "menu":
					uiController.OpenDrawer();
					// Opening the drawer also pauses the game through EventManager.
					EventManager.SendPauseEvent(true);
					break;
				case "emptyPress":
					uiController.CloseDrawer();
					// The game stays paused under a screen the drawer opened.
					EventManager.SendPauseEvent(uiController.currentState != UIController.State.Default);
					break;
				case "games":
					uiController.OpenState(UIController.State.Games);
					uiController.CloseDrawer(0.4f);
					break;
				case "stat":
					uiController.OpenState(UIController.State.Stat);
					uiController.CloseDrawer(0.4f);
					break;
				case "settings":
					uiController.UpdateSettings();					
					uiController.OpenState(UIController.State.Settings);
					uiController.CloseDrawer(0.4f);
					break;
				case "rules":

					// Rules need a loaded game; without one the drawer just closes to the default
					// state.
					if(GlobalStat.currentGameId != string.Empty)
					{
						uiController.InitRules();
						uiController.OpenState(UIController.State.Rules);
						uiController.CloseDrawer(0.4f);
					}
					else
					{
						uiController.OpenDefault();
						uiController.CloseDrawer();
					}
					break;
				case "skins":
					uiController.OpenState(UIController.State.Skins);
					uiController.CloseDrawer(0.4f);
					break;
				case "achievements":

					// Achievements, leaderboards and quests need a signed-in user; otherwise the
					// login confirmation opens in their place.
					if(Social.localUser.authenticated)
					{
						Social.ShowAchievementsUI();
					}
					else
					{
						uiController.InitConfirmation("login");						
						uiController.OpenState(UIController.State.Confirmation);
						uiController.CloseDrawer(0.4f);
					}
					break;
				case "leaderboard":
					if(Social.localUser.authenticated)
					{
						Social.ShowLeaderboardUI();
					}
					else
					{
						uiController.InitConfirmation("login");						
						uiController.OpenState(UIController.State.Confirmation);
						uiController.CloseDrawer(0.4f);
					}
					break;
				case "shuffle":
					uiController.OpenState(UIController.State.Shuffle);
					uiController.CloseDrawer(0.4f);
					break;
				
				case "quests":
					if(Social.localUser.authenticated)
					{
						GooglePlayGames.PlayGamesPlatform.Instance.Quests.ShowAllQuestsUI(
								(QuestUiResult result, IQuest quest, IQuestMilestone milestone) =>
								{									
								// Resetting orientationChangedTime holds off orientation changes
								// for 0.8 seconds after the quests UI returns.
								orientationChangedTime = Time.time;
								ScreenLogger.Log("#MOTHER FUCKER " + result + " " + result.Equals(QuestUiResult.UserRequestsQuestAcceptance));
			
							   		switch (result)
									{
									case QuestUiResult.UserRequestsQuestAcceptance:																	
										ScreenLogger.Log ("#ACCEPTING QUEST");
										AcceptQuest (quest);
										break;
	
									case QuestUiResult.UserRequestsMilestoneClaiming:																	
										ScreenLogger.Log ("#CLAIMING SSS");
										ClaimMilestone (milestone);
										break;
									}
								});

					}
					else
					{
						uiController.InitConfirmation("login");						
						uiController.OpenState(UIController.State.Confirmation);
						uiController.CloseDrawer(0.4f);
					}
					break;
				case "disableAds":
					BillingController.instance.Purchase(BillingController.NO_ADS);
					break;
				case "restorePurchases":
					BillingController.instance.RestorePurchases();
					break;
			}
		}
		
		//quests related functions
		//quest acceptance
		private void AcceptQuest(IQuest toAccept)
		{
			ScreenLogger.Log("#QUEST ACCEPTANCE " + toAccept.Id + " " + toAccept.Name);

			// The acceptance status is only logged.
			GooglePlayGames.PlayGamesPlatform.Instance.Quests.Accept(toAccept, (QuestAcceptStatus status, IQuest quest) => {
				ScreenLogger.Log("#QUEST STATUS " + status);
			});
		}

		//quest milestone claiming method
		private void ClaimMilestone(IQuestMilestone toClaim) 
		{
			// The reward is applied locally before the claim request is sent, and the claim status
			// is only logged.
			GetReward(toClaim.CompletionRewardData);

			GooglePlayGames.PlayGamesPlatform.Instance.Quests.ClaimMilestone(toClaim, 
		                                                                 (QuestClaimMilestoneStatus status, IQuest quest,IQuestMilestone milestone) => 
		                                                                 {
				ScreenLogger.Log("CLAIM MILESTONE " + quest.Id + " " + milestone.Id);
				ScreenLogger.Log("#MILESTONE STATUS " + status);
			});			

		}
		
		//parsing claimed reward, applying it to game data
		private void GetReward(byte[] rewardData)
		{
			// The reward bytes are decoded with the platform's default encoding and searched for
			// the daysWithoutAd key.
			string data = System.Text.Encoding.Default.GetString(rewardData);
			ScreenLogger.Log("Getting reward " + data);
			
			string toFind = "daysWithoutAd";
			
			int index = data.IndexOf(toFind);
			
			ScreenLogger.Log("INDEX " + index);
			
			if(index != -1)
			{
				// Two characters after the key are skipped, and the value runs to the next newline
				// or to the end. For "daysWithoutAd: 3\n" the key sits at 0 with length 13, so
				// valueStart is 15, the index of "3".
				int valueStart = index + toFind.Length + 2;
				int valueEnd = data.IndexOf('\n',valueStart);
				
				if(valueEnd == -1)
				{
					valueEnd = data.Length;
				}
				
				string valueString = data.Substring(valueStart, valueEnd - valueStart ).Trim();
				
				ScreenLogger.Log("#VALUE STRING " + valueString);
				
				float value;
				
				if(float.TryParse(valueString, out value))
				{
					ScreenLogger.Log("Disabling ads " + value);
					// The parsed count is multiplied by 86400, so 3 becomes 259200 passed to
					// DisableAds.
					GlobalStat.DisableAds(value * 3600f * 24f);
				}
				else
				{
					// If the value cannot be parsed, the error is logged and ads are left as they
					// are.
					Debug.LogError("Can't parse reward " + data);
				}
			}
		}
	}	
}
