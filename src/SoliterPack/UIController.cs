/*
 * Builds and drives the game's menu overlay: a sliding left drawer, a top bar, and a set of
 * screens (game list, statistics, skins, rules, victory, confirmation, settings, shuffle, skin
 * preview and promo). Awake sets localized labels, wires button listeners and hides every screen,
 * and Start then fills the game, statistics and skin lists with cards made from prefabs. Presses
 * are not acted on here; they go out as string ids through five events, and a subscriber decides
 * what to do and calls back into OpenState, OpenDefault, the Init methods or the drawer methods.
 * currentState records the one open screen, and OpenState and CloseScreens read it to hide the old
 * screen before showing the new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;
namespace SoliterPack{
	public class UIController : MonoBehaviour {
		RectTransform drawer;//game drawer transform
		float drawerWidth;//drawer width in UI units (for animation)
		bool drawerOpened = false;//indicate drawer position on any time
		bool drawerInProcess = false;//drawer animation is running
		Image darkener;//to make overlay, that darkens interface on drawer openening
		/// <summary>
		/// Backdrop behind open screens: clear in the default state, tinted by ShowScreenBack, and
		/// its clicks go to ScreenBackClick.
		/// </summary>
		Image screenBack;
		//the fields down for info about statistics and game score
		Text scoreText;
		Text sectionName;
		/// <summary>
		/// Section title chosen by InitTitle, kept so OpenDefault can put it back after a screen
		/// has replaced the section name.
		/// </summary>
		string sectionNameString;
		//every transform in case we want to turn on/off the (whole) screen (for orientation purposes)
		Transform games;
		Transform stats;
		Transform skins;
		Transform rules;
		Transform victory;
		Transform confirmation;
		Transform settings;
		Transform shuffle;
		Transform cardsPreview;
		Transform promoPortrait;
		Transform promoLandscape;

		//screens that can be displayed
		public enum State : int { Default, Games, Stat, Confirmation, Rules, Victory, Settings, Skins, SkinPreview, Shuffle, Promo };
		/// <summary>
		/// Starts as Default, the enum's first value. CloseScreens decides which screen to hide
		/// from this value, so it must always name the screen that is really active.
		/// </summary>
		public State currentState ;//whih screen displayed now?

		/// <summary>
		/// Carries the GameObject name of the pressed top-bar, overlay or drawer button, so
		/// subscribers match on scene object names.
		/// </summary>
		public delegate void ButtonPressedHandler(string buttonId);
		public event ButtonPressedHandler ButtonPressedEvent;
		
		public delegate void GameButtonPressedHandler(string gameId);
		public event GameButtonPressedHandler GameButtonPressedEvent;

		/// <summary>
		/// cardId is the label given to AddCardButtonsListeners ("rules", "victory", "promo", a
		/// confirmation id and so on); buttonId is the pressed child's name, such as "next" or
		/// "accept".
		/// </summary>
		public delegate void CardButtonPressedHandler(string cardId, string buttonId);
		public event CardButtonPressedHandler CardButtonPressedEvent;

		/// <summary>
		/// toggleId is "sound", "music" or "autoComplete", as set in Awake.
		/// </summary>
		public delegate void SettingsToggleChangedHandler(bool changedValue, string toggleId);
		public event SettingsToggleChangedHandler SettingsToggleChangedEvent;

		public delegate void SkinButtonPressedHandler(string skinId);
		public event SkinButtonPressedHandler SkinButtonPressedEvent;

		/// <summary>
		/// Every child path looked up here must exist in the scene; a missing one makes FindChild
		/// return null and the chained GetComponent call throws. Each screen gets its labels and
		/// listeners while still active and is then switched off.
		/// </summary>
		private void Awake(){
			//drawer for side buttons init
			drawer = transform.FindChild("drawer").GetComponent<RectTransform>();
			drawerWidth = drawer.rect.width;
			// Parks the drawer exactly one width to the left, off screen; DrawerOpenerCoroutine
			// slides it between this x and 0.
			drawer.anchoredPosition = new Vector2 (-drawerWidth, drawer.anchoredPosition.y);
			//init buttons and their listeners in drawer
			Transform drawerContainer = drawer.FindChild("buttons");
			drawerContainer.FindChild("games/title").GetComponent<Text>().text = LocalizationManager.GetString("games");
			drawerContainer.FindChild("stat/title").GetComponent<Text>().text = LocalizationManager.GetString("stats");
			drawerContainer.FindChild("leaderboard/title").GetComponent<Text>().text = LocalizationManager.GetString("leaderboard");
			drawerContainer.FindChild("achievements/title").GetComponent<Text>().text = LocalizationManager.GetString("achievements");
			drawerContainer.FindChild("skins/title").GetComponent<Text>().text = LocalizationManager.GetString("skins");
			drawerContainer.FindChild("rules/title").GetComponent<Text>().text = LocalizationManager.GetString("rules");
			drawerContainer.FindChild("shuffle/title").GetComponent<Text>().text = LocalizationManager.GetString("drawNumber");
			drawerContainer.FindChild("quests/title").GetComponent<Text>().text = LocalizationManager.GetString("quests");
			drawerContainer.FindChild("settings/title").GetComponent<Text>().text = LocalizationManager.GetString("settings");
			//if not purchased — active disable ads button
			InitPurchaseButton();
			//display platform dependent buttons
			InitPlatformDependentButtons();
			//hide restore purchase button
			drawerContainer.FindChild("restorePurchases").gameObject.SetActive(false);

			//init listeners for erawer buttons
			foreach (Transform button in drawer.FindChild("buttons")) {
				// Enumerating a Transform also yields inactive children, so hidden buttons such as
				// disableAds and restorePurchases get listeners too; every child here must carry a
				// Button.
				Button buttonComponent = button.GetComponent<Button>();
				// The lambda captures this iteration's local, so each listener reports its own
				// button.
				buttonComponent.onClick.AddListener(() => DrawerButtonPressed(buttonComponent));
			}

			//add listeners to buttons on top left (if) present
			Transform topContainer = transform.FindChild("topbar");
			foreach (Transform child in topContainer){//iterate throgh each child in top container
				// The top bar also holds plain Text children such as scoreText and sectionName;
				// those are skipped.
				Button button = child.GetComponent<Button>();//looking for button
				if (button == null) {
					continue;
				}
				button.onClick.AddListener(() => ButtonPressed(button));//initing a button listener for any found button
			}

			//darkener overlay init and its listener
			darkener = transform.FindChild("emptyPress").GetComponent<Image>();
			// The overlay starts transparent and off. The drawer coroutine turns it on when
			// opening, so a tap beside the open drawer reaches ButtonPressed with the name
			// "emptyPress".
			darkener.color = Color.clear;
			darkener.gameObject.SetActive(false);
			Button darkenerButton = darkener.GetComponent<Button>();
			darkenerButton.onClick.AddListener(() => ButtonPressed(darkenerButton));
			//init also listener for screenBack button
			screenBack = transform.FindChild("screenBack").GetComponent<Image>();
			// Stays invisible until a screen opens and ShowScreenBack tints it.
			screenBack.color = Color.clear;
			screenBack.GetComponent<Button>().onClick.AddListener(() => ScreenBackClick());
			//init info fields
			scoreText = transform.FindChild("topbar/scoreText").GetComponent<Text>();
			sectionName = transform.FindChild("topbar/sectionName").GetComponent<Text>();
			//screens init and turn them off
			games = transform.FindChild("games");
			stats = transform.FindChild("statistics");
			// Screens start hidden; OpenState turns on the one asked for.
			games.gameObject.SetActive(false);
			stats.gameObject.SetActive(false);

			skins = transform.FindChild("skins");
			skins.gameObject.SetActive(false);

			//rules init
			rules = transform.FindChild("rulesCard");
			rules.FindChild("title").GetComponent<Text>().text = LocalizationManager.GetString("rulesTitle");
			rules.FindChild("next/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonNext");
			rules.FindChild("prev/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonPrev");
			// Listeners are added before the card is turned off; they still fire once OpenState
			// shows it again.
			AddCardButtonsListeners(rules, "rules");
			rules.gameObject.SetActive(false);
			//confirmation init
			confirmation = transform.FindChild("confirmationCard");
			confirmation.gameObject.SetActive(false);
			//victory init
			victory = transform.FindChild("victoryCard");
			victory.FindChild("title").GetComponent<Text>().text = LocalizationManager.GetString("victoryTitle");
			// The content text holds one label per line; InitVictoryCard writes five values in the
			// same order into the separate "values" text, so the two columns line up row by row.
			StringBuilder builder = new StringBuilder();
			builder.Append(LocalizationManager.GetString("victoryShuffle")).Append("\n");
			builder.Append(LocalizationManager.GetString("cardScore")).Append("\n");
			builder.Append(LocalizationManager.GetString("victoryMoves")).Append("\n");
			builder.Append(LocalizationManager.GetString("cardTime")).Append("\n");
			builder.Append(LocalizationManager.GetString("cardBestTime")).Append("\n");
			victory.FindChild("content").GetComponent<Text>().text = builder.ToString();
			victory.FindChild("share/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonShare");
			victory.FindChild("newGame/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonNewShuffle");
			victory.FindChild("otherGame/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonOtherGame");
			AddCardButtonsListeners(victory, "victory");
			victory.gameObject.SetActive(false);
			//shuffle init
			shuffle = transform.FindChild("shuffleCard");
			shuffle.FindChild("title").GetComponent<Text>().text = LocalizationManager.GetString("shuffleTitle");
			shuffle.FindChild("cancel/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonCancel");
			shuffle.FindChild("deal/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonDeal");
			AddCardButtonsListeners(shuffle, "shuffle");
			shuffle.gameObject.SetActive(false);
			//settings init
			settings = transform.FindChild("settingsCard");
			settings.FindChild("title").GetComponent<Text>().text = LocalizationManager.GetString("settingsTitle");
			settings.FindChild("content/sound").GetComponent<Text>().text = LocalizationManager.GetString("cardSound");
			settings.FindChild("content/autoComplete").GetComponent<Text>().text = LocalizationManager.GetString("cardAutoComplete");
			settings.FindChild("cancel/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonCancel");
			settings.FindChild("accept/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonAccept");
			AddCardButtonsListeners(settings, "settings");
			//add listener for toggle
			Toggle toggle = settings.FindChild("values/sound").GetComponent<Toggle>();
			// isOn is set before the listener is attached, so these first values raise no
			// SettingsToggleChangedEvent.
			toggle.isOn = GlobalStat.sound;
			toggle.onValueChanged.AddListener(delegate(bool changedValue) {
				this.ToggleValueChanged(changedValue, "sound");
			});
			toggle = settings.FindChild("values/music").GetComponent<Toggle>();
			toggle.isOn = GlobalStat.music;
			toggle.onValueChanged.AddListener(delegate(bool changedValue) {
				this.ToggleValueChanged(changedValue, "music");
			});
			toggle = settings.FindChild("values/autoComplete").GetComponent<Toggle>();
			toggle.isOn = GlobalStat.autoComplete;
			toggle.onValueChanged.AddListener(delegate(bool changedValue) {
				this.ToggleValueChanged(changedValue, "autoComplete");
			});
			settings.gameObject.SetActive(false);
			//skin preview init
			cardsPreview = transform.FindChild("cardsPreview");
			cardsPreview.FindChild("title").GetComponent<Text>().text = LocalizationManager.GetString("previewTitle");
			cardsPreview.FindChild("cancel/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonCancel");
			cardsPreview.FindChild("accept/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonAccept");
			AddCardButtonsListeners(cardsPreview, "preview");
			cardsPreview.gameObject.SetActive(false);
			//promo init
			promoLandscape = transform.FindChild("promoLandscape");
			promoLandscape.FindChild("panel/title").GetComponent<Text>().text = LocalizationManager.GetString("promoTitle");
			promoLandscape.FindChild("panel/content").GetComponent<Text>().text = LocalizationManager.GetString("promoContent");
			promoLandscape.FindChild("panel/accept/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonAdsDisable");
			promoLandscape.FindChild("panel/cancel/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonCancel");
			// Buttons sit under "panel", and AddCardButtonsListeners only scans direct children,
			// so the panel is passed in. Both orientation variants report the same cardId.
			AddCardButtonsListeners(promoLandscape.FindChild("panel"), "promo");
			promoLandscape.gameObject.SetActive(false);

			promoPortrait = transform.FindChild("promoPortrait");
			promoPortrait.FindChild("panel/title").GetComponent<Text>().text = LocalizationManager.GetString("promoTitle");
			promoPortrait.FindChild("panel/content").GetComponent<Text>().text = LocalizationManager.GetString("promoContent");
			promoPortrait.FindChild("panel/accept/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonAdsDisable");
			promoPortrait.FindChild("panel/cancel/title").GetComponent<Text>().text = LocalizationManager.GetString("buttonCancel");
			AddCardButtonsListeners(promoPortrait.FindChild("panel"), "promo");
			promoPortrait.gameObject.SetActive(false);

		}

		/// <summary>
		/// Can be called again when the purchase flag changes; call SetOrientation afterwards,
		/// since the drawer layout depends on the number of active buttons.
		/// </summary>
		public void InitPurchaseButton(){
			Transform drawerContainer = transform.FindChild("drawer/buttons");
			if (!GlobalStat.adsPurchased){
				drawerContainer.FindChild("disableAds").gameObject.SetActive(true);
				drawerContainer.FindChild("disableAds/title").GetComponent<Text>().text = LocalizationManager.GetString("disableAds");
			} else {
				drawerContainer.FindChild("disableAds").gameObject.SetActive(false);
			}
		}

		public void InitPlatformDependentButtons(){
		}

		/// <summary>
		/// One confirmation card is reused for every prompt. Text keys are built by adding "Title"
		/// and "Content" to the id, and old listeners are cleared and re-added so a press reports
		/// the current id.
		/// </summary>
		public void InitConfirmation(string confirmationId){
			Text title = confirmation.FindChild("title").GetComponent<Text>();
			Text content = confirmation.FindChild("content").GetComponent<Text>();
			Text cancel = confirmation.FindChild("cancel/title").GetComponent<Text>();
			Text accept = confirmation.FindChild("accept/title").GetComponent<Text>();
			// Turned back on each time because "spiderAlert" hides the accept button and would
			// otherwise leave it hidden for the next prompt.
			accept.transform.parent.gameObject.SetActive(true);
			title.text = LocalizationManager.GetString(confirmationId + "Title");
			content.text =  LocalizationManager.GetString(confirmationId + "Content");
			// Clears the listeners added by the previous call; without this, one press would
			// report every earlier confirmation id as well.
			foreach (Transform child in confirmation){
				Button b = child.GetComponent<Button>();
				if (b != null){
					b.onClick.RemoveAllListeners();
				}
			}
			cancel.text = LocalizationManager.GetString("buttonCancel");
			// An id not listed here keeps whatever accept label the previous call set.
			switch (confirmationId){
			case "newShuffle":
				accept.text = LocalizationManager.GetString("buttonNewShuffle");
				break;
			case "login":
				accept.text = LocalizationManager.GetString("buttonLogin");
				break;
			case "autoComplete":
				accept.text = LocalizationManager.GetString("buttonAccept");
				break;
			case "defeat":
				accept.text = LocalizationManager.GetString("buttonNewShuffle");
				cancel.text = LocalizationManager.GetString("buttonSkip");
				break;			
			case "spiderAlert":
				accept.transform.parent.gameObject.SetActive(false);
				cancel.text = LocalizationManager.GetString("buttonAccept");
				break;
			}
			AddCardButtonsListeners(confirmation, confirmationId);
		}

		/// <summary>
		/// Needs GlobalStat.rules to have at least one page. It resets to page 0, so "next" is
		/// enabled only when there is a second page.
		/// </summary>
		public void InitRules(){
			GlobalStat.rulesPage = 0;
			rules.FindChild("content").GetComponent<Text>().text = GlobalStat.rules[0];
			rules.FindChild("prev").GetComponent<Button>().interactable = false;
			rules.FindChild("next").GetComponent<Button>().interactable = (GlobalStat.rules.Length > 1);
		}

		/// <summary>
		/// Callers change GlobalStat.rulesPage and then call this; the page must be between 0 and
		/// Length - 1. Example: 3 pages on page 2 gives 3 - 2 = 1, which is not &gt; 1, so "next"
		/// is disabled and "prev" stays enabled.
		/// </summary>
		public void RulesUpdatePage(){
			rules.FindChild("content").GetComponent<Text>().text = GlobalStat.rules[GlobalStat.rulesPage];
			rules.FindChild("next").GetComponent<Button>().interactable = (GlobalStat.rules.Length - GlobalStat.rulesPage) > 1;
			rules.FindChild("prev").GetComponent<Button>().interactable = (GlobalStat.rulesPage > 0);
		}

		/// <summary>
		/// Sprites named by names[i] go into the image named by files[i], matched by index, from
		/// textures/cards/&lt;skin&gt;/. The back comes from textures/cards/backs/&lt;skin&gt;. A
		/// missing resource makes Resources.Load return null, which leaves that image without a
		/// sprite.
		/// </summary>
		public void InitCardsPreview(string skin){
			string[] names = new string[3] {"CK", "CQ", "CJ"};
			string[] files = new string[3] {"king", "queen", "jack"};
			for (int i =0; i <files.Length; i++) {
				Sprite newSprite = Resources.Load<Sprite>(@"textures/cards/" + skin + "/" + names[i]);
				cardsPreview.FindChild(files[i]).GetComponent<Image>().sprite = newSprite;
			}
			cardsPreview.FindChild("back").GetComponent<Image>().sprite = Resources.Load<Sprite>(@"textures/cards/backs/" + skin);
		}

		/// <summary>
		/// Only the two portrait and two landscape values change anything; other DeviceOrientation
		/// values such as FaceUp leave the camera and layout as they are.
		/// </summary>
		public void SetOrientation(DeviceOrientation orientation){
			Camera bgCamera = GameObject.Find("backgroundCamera").GetComponent<Camera>();
			RectTransform buttonsRect = transform.FindChild("drawer/buttons").GetComponent<RectTransform>();
			// Counts buttons that are themselves active, so buttons hidden by InitPurchaseButton
			// or in Awake leave more room.
			int visibleChildren = 0;
			foreach (Transform child in buttonsRect) {
				if (child.gameObject.activeSelf){
					visibleChildren += 1;
				}
			}
			switch (orientation){
			case DeviceOrientation.Portrait:
			case DeviceOrientation.PortraitUpsideDown:
				bgCamera.orthographicSize = 7.68f;
				// Raises the column's bottom anchor as buttons disappear. Example: 9 visible in
				// portrait gives (11 - 9) * 0.05 + 0.1 = 0.2.
				buttonsRect.anchorMin = new Vector2(0, ((11 - visibleChildren)*0.05f) + 0.1f);
					if (currentState == State.Promo){
						promoLandscape.gameObject.SetActive(false);
						promoPortrait.gameObject.SetActive(true);
					}
				break;
			case DeviceOrientation.LandscapeLeft:
			case DeviceOrientation.LandscapeRight:
				// Example: 1920x1080 gives 1080/1920 = 0.5625 and an orthographic size of 10.24 *
				// 0.5625 = 5.76.
				float screenRatio = (float)Screen.height/Screen.width;
				// Keeps the ratio at or below 1 whichever side Screen reports as longer.
				if (screenRatio > 1){screenRatio = 1/screenRatio;}
				bgCamera.orthographicSize = 10.24f*screenRatio;
				// Landscape uses a 0.04 step and no offset; 9 visible buttons give 0.08.
				buttonsRect.anchorMin = new Vector2(0, (11 - visibleChildren)*0.04f);
					if (currentState == State.Promo){
						promoLandscape.gameObject.SetActive(true);
						promoPortrait.gameObject.SetActive(false);
					}
				break;
			}
		}

		public int GetGameSeed(){
			int seedResult = 0;
			// Empty, non-numeric or out-of-range text falls back to seed 1. Negative numbers parse
			// and are returned as they are.
			if (!int.TryParse (shuffle.FindChild ("content").GetComponent<InputField> ().text, out seedResult)){
				seedResult = 1;
			}
			return seedResult;
		}

		public void SetGameSeed(int seed){
			shuffle.FindChild ("content").GetComponent<InputField> ().text = seed.ToString ();
		}

		/// <summary>
		/// A backdrop tap does nothing on screens that need an explicit button answer; on all other
		/// states, Default included, it goes to OpenDefault.
		/// </summary>
		void ScreenBackClick(){
			switch (currentState) {
			case State.Confirmation:
			case State.Victory:
			case State.Settings:
			case State.Promo:
				break;
			default:
				OpenDefault();
				break;
			}
		}

		/// <summary>
		/// The listeners are already attached here, so any isOn value that actually changes fires
		/// ToggleValueChanged and SettingsToggleChangedEvent.
		/// </summary>
		public void UpdateSettings(){
			Toggle toggle = settings.FindChild("values/sound").GetComponent<Toggle>();
			toggle.isOn = GlobalStat.sound;
			toggle = settings.FindChild("values/music").GetComponent<Toggle>();
			toggle.isOn = GlobalStat.music;
			toggle = settings.FindChild("values/autoComplete").GetComponent<Toggle>();
			toggle.isOn = GlobalStat.autoComplete;
		}

		/// <summary>
		/// Writes the five values in the same order as the labels set in Awake. Example win rate: 2
		/// wins in 3 games gives 66.666... which rounds to 66.7, shown as "66.7%".
		/// </summary>
		public void InitVictoryCard(float gameTime, int score, int moves){
			StringBuilder builder = new StringBuilder();
			builder.Append(GlobalStat.gameSeed).Append("\n");
			builder.Append(score).Append("\n");
			builder.Append(moves).Append("\n");
			builder.Append(Utils.GetTimeString(gameTime)).Append("\n");
			builder.Append(Utils.GetTimeString (GlobalStat.GetBestTime (GlobalStat.currentGameId))).Append("\n");
			victory.FindChild("values").GetComponent<Text>().text = builder.ToString();
			float percentage = (float) Math.Round(((float)GlobalStat.winQuantity/GlobalStat.gamesQuantity) * 100f, 1);
			victory.FindChild("winRate").GetComponent<Text>().text = percentage + "%";
		}

		/// <summary>
		/// Looks only at direct children of container. button.name is read when the click happens,
		/// not when the listener is added.
		/// </summary>
		void AddCardButtonsListeners(Transform container, string cardId){
			foreach (Transform child in container){//iterate through each child in top container
				Button button = child.GetComponent<Button>();//looking for button
				if (button != null) {
					button.onClick.AddListener(()=>CardButtonPressed(cardId, button.name));
				}
			}
		}

		/// <summary>
		/// Start runs after every Awake, so games, stats and skins are already resolved. Cards are
		/// built once; later visits only refresh their texts.
		/// </summary>
		void Start(){
			InitGameCards();		
			InitStatCards();
			InitSkinCards();
		}

		void InitGameCards(){
			GameObject sample = Resources.Load<GameObject>(@"prefabs/ui/gameCard");
			foreach (GlobalStat.GameDescriptor game in GlobalStat.games) {
				InitGameCard(sample, game);
			}
		}

		/// <summary>
		/// The card is named after descriptor.id; UpdateGameCard and the click handler use that
		/// name as the game id. An empty picName hides the picture slot.
		/// </summary>
		void InitGameCard(GameObject sample, GlobalStat.GameDescriptor descriptor) {
			GameObject icon = Instantiate(sample) as GameObject;
			icon.GetComponent<RectTransform>().SetParent(games.FindChild("cards"), false);
			icon.name = descriptor.id;
			icon.transform.FindChild("back/icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(@"textures/gameIcons/" + descriptor.iconName);
			if (descriptor.picName != string.Empty){
				icon.transform.FindChild("back/pic").GetComponent<Image>().sprite = Resources.Load<Sprite>(@"textures/pics/" + descriptor.picName);
			} else {
				icon.transform.FindChild("back/pic").gameObject.SetActive(false);
			}
			icon.GetComponent<Button>().onClick.AddListener(() =>GameButtonPressed(icon.name));
			icon.transform.FindChild("back/title").GetComponent<Text>().text = LocalizationManager.GetGameName (descriptor.id);
		}

		/// <summary>
		/// Runs every time the game list opens, so the best scores and win rates are current.
		/// </summary>
		void UpdateGameCards(){
			foreach (Transform child in games.FindChild("cards")) {
				UpdateGameCard(child);
			}
		}

		/// <summary>
		/// The card's GameObject name, set in InitGameCard, is the game id used for the lookups.
		/// </summary>
		void UpdateGameCard(Transform card){
			Text scoreValue = card.FindChild("back/text/scoreValue").GetComponent<Text>();
			scoreValue.text = GlobalStat.GetBestScore(card.name).ToString();
			Text victoriesValue = card.FindChild("back/text/victoriesValue").GetComponent<Text>();
			victoriesValue.text = GlobalStat.GetWinPercentage(card.name).ToString() + "%";
		}

		void InitStatCards(){
			GameObject sample = Resources.Load<GameObject>(@"prefabs/ui/statCard");
			foreach (GlobalStat.GameDescriptor game in GlobalStat.games) {
				InitStatCard(sample, game);
			}
		}

		void InitStatCard(GameObject sample, GlobalStat.GameDescriptor descriptor){
			GameObject card = Instantiate(sample) as GameObject;
			card.GetComponent<RectTransform>().SetParent(stats.FindChild("cards"), false);
			card.name = descriptor.id;
			card.transform.FindChild("back").GetComponent<Image>().color = descriptor.color;
			card.transform.FindChild("title") .GetComponent<Text>().text = LocalizationManager.GetGameName (descriptor.id);
			card.transform.FindChild("subTitle") .GetComponent<Text>().text = LocalizationManager.GetGameSubstring(descriptor.id);
		}

		void InitSkinCards(){
			GameObject sample = Resources.Load<GameObject>(@"prefabs/ui/skinCard");
			foreach (string id in GlobalStat.skins) {
				InitSkinCard(sample, id);
			}
		}

		void InitSkinCard(GameObject sample, string id){
			GameObject card = Instantiate(sample) as GameObject;
			card.GetComponent<RectTransform>().SetParent(skins.FindChild("cards"), false);
			card.name = id;
			card.GetComponent<Button>().onClick.AddListener(() =>SkinButtonPressed(id));
			card.GetComponent<Image>().sprite = Resources.Load<Sprite>(@"textures/skinsCards/" + id);
		}

		void UpdateStatCards(){
			foreach (Transform child in stats.FindChild("cards")) {
				UpdateStatCard(child.gameObject, child.name);
			}
		}

		/// <summary>
		/// Labels and values are two separate texts joined line by line. Example: 10 games and 3
		/// wins give 10, 3, 7 and 30; losses are clamped at 0, and the rate shows 0 when no games
		/// were played.
		/// </summary>
		void UpdateStatCard(GameObject card, string gameId){
			StringBuilder builder = new StringBuilder();
			builder.Append(LocalizationManager.GetString ("gamesQuantity")).Append("\n");
			builder.Append(LocalizationManager.GetString ("winQuantity")).Append("\n");
			builder.Append(LocalizationManager.GetString ("lostQuantity")).Append("\n");
			builder.Append(LocalizationManager.GetString ("percentage"));
			card.transform.FindChild("contents").GetComponent<Text>().text = builder.ToString();
			builder = new StringBuilder();
			int winQantity = GlobalStat.GetWinQuantity(gameId);
			int gamesQantity = GlobalStat.GetGamesQuantity(gameId);
			builder.Append(gamesQantity).Append("\n");
			builder.Append(winQantity).Append("\n");
			builder.Append(Mathf.Max(gamesQantity-winQantity,0)).Append("\n");
			builder.Append(gamesQantity > 0 ? Math.Round((float)winQantity/gamesQantity*100f, 1) : 0);
			card.transform.FindChild("values").GetComponent<Text>().text = builder.ToString();
		}

		public void SetScoreText(string text){
			scoreText.text = text;
		}

		public void SetSectionName(string text){
			sectionName.text = text;
		}

		/// <summary>
		/// An empty id means no game is running: the score is blank and the title reads "games".
		/// Otherwise the localized score format is filled with "000" and "00:00" as a starting
		/// display.
		/// </summary>
		public void InitTitle(string gameId){
			if (gameId == string.Empty){
				SetScoreText(string.Empty);
				sectionNameString = LocalizationManager.GetString ("games");
				SetSectionName(sectionNameString);
			} else {
				SetScoreText(string.Format(LocalizationManager.GetString("scoreString"),"000","00:00"));
				sectionNameString = LocalizationManager.GetGameName (gameId);
				SetSectionName(sectionNameString);
			}
		}

		void ShowScreenBack(){
			// Semi-opaque blue, with alpha 190/255.
			screenBack.color = new Color (70f / 255f, 80f / 255f, 170f / 255f, 190f / 255f);
		}

		// Right side menu screen
		public void OpenState(State state){
			// Make up screenback
			if (currentState == State.Default){
				ShowScreenBack();
			}
			// Pause the game while a screen is open
			if (state != State.Default){
				EventManager.SendPauseEvent(true);
			}
			CloseScreens(state);
			switch (state){
			case State.Games:
				SetSectionName (LocalizationManager.GetString ("games"));
				UpdateGameCards();
				games.gameObject.SetActive(true);
				HideTop();
				break;
			case State.Stat:
				SetSectionName (LocalizationManager.GetString ("stats"));
				UpdateStatCards();
				stats.gameObject.SetActive(true);
				HideTop();
				break;
			case State.Settings:
				settings.gameObject.SetActive(true);
				break;
			case State.Victory:
				victory.gameObject.SetActive(true);
				break;
			case State.Rules:
				rules.gameObject.SetActive(true);
				break;
			case State.Confirmation:
				AudioManager.PlaySound("12_alert");
				confirmation.gameObject.SetActive(true);
				break;
			case State.Skins:
				SetSectionName (LocalizationManager.GetString ("skins"));
				HideTop();
				skins.gameObject.SetActive(true);
				break;
			case State.SkinPreview:
				SetSectionName (LocalizationManager.GetString ("skins"));
				HideTop();
				cardsPreview.gameObject.SetActive(true);
				break;
			case State.Shuffle:
				shuffle.gameObject.SetActive(true);
				break;
			case State.Promo:
					// Promo picks its variant from the cached orientation. Any other value shows
					// neither panel until SetOrientation runs while in the Promo state.
					switch (GlobalStat.cashedOrientation){
					case DeviceOrientation.LandscapeLeft:
					case DeviceOrientation.LandscapeRight:
						promoLandscape.gameObject.SetActive(true);
						promoPortrait.gameObject.SetActive(false);
						break;
					case DeviceOrientation.Portrait:
					case DeviceOrientation.PortraitUpsideDown:
						promoLandscape.gameObject.SetActive(false);
						promoPortrait.gameObject.SetActive(true);
						break;
					}
				break;
			}
			currentState = state;
		}

		/// <summary>
		/// Used by the full-screen lists. It hides the score and the four game-action buttons by
		/// name; other top-bar children stay as they are.
		/// </summary>
		public void HideTop(){
			scoreText.gameObject.SetActive(false);
			Transform topContainer = transform.FindChild("topbar");
			foreach (Transform child in topContainer){//iterate throgh each child in top container
				switch (child.name) {
				case "undo":
				case "redo":
				case "newshuffle":
				case "hint":
					child.gameObject.SetActive(false);
					break;
				default:
					break;
				}

			}
		}

		void ShowTop(){
			scoreText.gameObject.SetActive(true);
			Transform topContainer = transform.FindChild("topbar");
			foreach (Transform child in topContainer){//iterate throgh each child in top container
				switch (child.name) {
				case "undo":
				case "redo":
				case "newshuffle":
				case "hint":
					child.gameObject.SetActive(true);
					break;
				default:
					break;
				}				
			}
		}

		//closes screens, the most essential is that they doesn't close itself (be active)
		void CloseScreens(State stateToOpen){
			// Reopening the screen that is already shown leaves it active, so OpenState can
			// refresh it without flicker.
			if (currentState == stateToOpen){
				return;
			}
			switch (currentState) {
			case State.Games:
				games.gameObject.SetActive(false);
				break;
			case State.Stat:
				stats.gameObject.SetActive(false);
				break;
			case State.Settings:
				settings.gameObject.SetActive(false);
				break;
			case State.Victory:
				victory.gameObject.SetActive(false);
				break;
			case State.Rules:
				rules.gameObject.SetActive(false);
				break;
			case State.Confirmation:
				confirmation.gameObject.SetActive(false);
				break;
			case State.Skins:
				skins.gameObject.SetActive(false);
				break;
			case State.SkinPreview:
				cardsPreview.gameObject.SetActive(false);
				break;
			case State.Shuffle:
				shuffle.gameObject.SetActive(false);
				break;
			// Both variants are hidden, since SetOrientation may have swapped which one is
			// showing.
			case State.Promo:
				promoPortrait.gameObject.SetActive(false);
				promoLandscape.gameObject.SetActive(false);
				break;
			}
		}

		//Returns to the default screen
		public void OpenDefault(){
			// Send unpause notification to parent game
			EventManager.SendPauseEvent(false);

			// If we're playing, switch between Default and Victory
			if (GlobalStat.currentGameId != string.Empty){
				if (GlobalStat.victory){
					OpenState(State.Victory);
				} else {
					CloseScreens(State.Default);
					SetSectionName (sectionNameString);
					screenBack.color = Color.clear;
					// Set directly rather than through OpenState, so the backdrop is not tinted
					// and no pause event is sent.
					currentState = State.Default;
				}
			} else {
				OpenState(State.Games);
				return;
			}
			if (GlobalStat.currentGameId != string.Empty){
				ShowTop();
			}
		}

		//left drawer open/close
		//--------------------------------------------------------------------
		public void CloseDrawer(){
			// Ignored while an animation is running or the drawer is already closed; calls are not
			// queued.
			if (drawerInProcess || !drawerOpened){return;}
			StartCoroutine(DrawerOpenerCoroutine(true, 0f));
		}

		/// <summary>
		/// Same as CloseDrawer(), but the slide starts after delay seconds.
		/// </summary>
		public void CloseDrawer(float delay){
			if (drawerInProcess || !drawerOpened){return;}
			StartCoroutine(DrawerOpenerCoroutine(true, delay));
		}

		public void OpenDrawer(){
			// The drawer cannot open over a confirmation prompt.
			if (drawerInProcess || drawerOpened || (currentState == State.Confirmation)){return;}
			StartCoroutine(DrawerOpenerCoroutine(false, 0f));
		}

		/// <summary>
		/// On open, the overlay is turned on before the slide so it catches taps during the motion;
		/// on close, it is turned off only after the slide. It eases over 0.3 s with
		/// Utils.DynamicSpeed, then snaps to the exact end position and colour, because the loop
		/// stops at the last frame's ratio below 1.
		/// </summary>
		IEnumerator DrawerOpenerCoroutine(bool close, float delay){
			if (delay > 0){
				yield return new WaitForSeconds(delay);
			}
			if (!close){
				darkener.gameObject.SetActive(true);
			}
			drawerInProcess = true;
			Vector2 startPosition = drawer.anchoredPosition;
			Vector2 finishPosition = new Vector2 (0,drawer.anchoredPosition.y);
			if (close){finishPosition = new Vector2 (-drawerWidth, drawer.anchoredPosition.y);}
			Color startColor = Color.clear;
			Color finishColor = new Color(0f, 0f, 0f, 0.6f);
			if (close){
				startColor = finishColor;
				finishColor = Color.clear;
			}
			float processTime = 0.3f;//in seconds
			float delta = 0f;
			float startTime = Time.time;
			while (delta < processTime) {
				float ratio = delta / processTime;
				drawer.anchoredPosition = Vector2.Lerp(startPosition, finishPosition, Utils.DynamicSpeed(ratio));
				yield return null;
				// Uses scaled Time.time, so the length of the slide follows Time.timeScale.
				delta = Time.time - startTime;
				// This uses the ratio computed before the yield, so the fade runs one frame behind
				// the drawer's movement.
				darkener.color = Color.Lerp(startColor, finishColor, Utils.DynamicSpeed(ratio));
			}
			darkener.color = finishColor;
			if (close){
				darkener.gameObject.SetActive(false);
			}
			drawer.anchoredPosition = finishPosition;
			// The flags change only after the slide ends, which is what the guards in OpenDrawer
			// and CloseDrawer check against.
			drawerOpened = !close;
			drawerInProcess = false;
		}

		//---------------------------------------------------------------------
		public void ToggleValueChanged(bool changedValue, string toggleId){
			// The null check covers the case where nothing has subscribed yet; the toggle change
			// is then dropped.
			if (SettingsToggleChangedEvent!= null) {
				SettingsToggleChangedEvent(changedValue, toggleId);
			}
		}

		/// <summary>
		/// Called by listeners from AddCardButtonsListeners; with no subscriber the press is lost.
		/// </summary>
		public void CardButtonPressed(string cardId, string buttonId){
			if (CardButtonPressedEvent != null) {
				CardButtonPressedEvent(cardId, buttonId);
			}
		}

		/// <summary>
		/// gameId is the card's GameObject name, the GameDescriptor id.
		/// </summary>
		public void GameButtonPressed(string gameId){
			if (GameButtonPressedEvent!= null) {
				GameButtonPressedEvent(gameId);
			}
		}

		/// <summary>
		/// Reports the button's GameObject name, for top-bar buttons and the overlay.
		/// </summary>
		public void ButtonPressed(Button button){
			if (ButtonPressedEvent!= null) {
				ButtonPressedEvent(button.name);
			}
		}

		/// <summary>
		/// Every drawer button must carry an Animator with a "Pressed" trigger, because
		/// GetComponent is used here without a null check.
		/// </summary>
		public void DrawerButtonPressed(Button button){
			button.GetComponent<Animator>().SetTrigger("Pressed");
			if (ButtonPressedEvent!= null) {
				ButtonPressedEvent(button.name);
			}
		}

		/// <summary>
		/// id is the skin name captured when the card was built in InitSkinCard.
		/// </summary>
		public void SkinButtonPressed(string id){
			if (SkinButtonPressedEvent!= null) {
				SkinButtonPressedEvent(id);
			}
		}
	}
}
