/*
 * Runs one battle session, from loading its scenes to the end-of-game screen. Load fetches the
 * boss progression, chains the scene loads and keeps the views it gets back. It then connects the
 * mentor and tutorial events of each view to the tutorial view. From there a session either starts
 * the tutorial at once or goes from the map to a boss deck fetch and then to deck selection.
 * CreateAndStartGame gives both sides to the GameManager, and OnGameOver shows the end screen. The
 * bossData, battleData and isTuto fields are set along this path and read further on, so the views
 * must be assigned by Load before any other step runs.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.game.ui;
using quarefen.management.game;
using quarefen.scenesmanagement;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.jalrolix.commons;
using UnityEngine;
using UnityEngine.SceneManagement;
using quarefen.jalrolix.ui;
using quarefen.jalrolix.game.graphic;
using quarefen.jalrolix.services;
using UnityEngine.UI;
using quarefen.jalrolix.game;

namespace quarefen.jalrolix.game
{

	/// <summary>
	/// Plain data for one side of a match. CreateAndStartGame uses id 0 for the local player and id
	/// 1 for the boss.
	/// </summary>
	public class PlayerSettings
	{
		public int id;
		public bool isLocalPlayer;
		public Deck deck;
		public Sprite playerAvatar;
		public string playerName;
		public HubyClanData clan;
	}

	public class GameAppState : MonoBehaviour
	{
		[Header("Database")]
		[SerializeField]
		Deltas deltas;

		[Header("Scenes")]
		[SerializeField, Scene]
		SceneStruct uiUtilsScene;
		[SerializeField, Scene]
		SceneStruct mapScene;
		[SerializeField, Scene]
		SceneStruct selectDeckScene;
		[SerializeField, Scene]
		SceneStruct gameGraphicScene;
		[SerializeField, Scene]
		SceneStruct gameUIScene;
		[SerializeField, Scene]
		SceneStruct EndGameScene;
		[SerializeField, Scene]
		SceneStruct tutoScene;


		[Header("Managers")]
		[SerializeField]
		GameManager gameManager;
		/// <summary>
		/// This is not returned by a scene load. Load finds it with FindObjectOfType once every
		/// scene has loaded, so it stays null until then.
		/// </summary>
		GameGraphicManager graphicManager;
		GameUIManager gameUI;
		SelectDeckView selectDeckView;
		MapView mapView;
		EndGameView endGameView;
		TutoView tutoView;

		/// <summary>
		/// Set by OnBossSelected or StartTuto. Its deck must be filled in before CreateAndStartGame
		/// reads it for the second player.
		/// </summary>
		BossData bossData;
		/// <summary>
		/// Built again for each game. OnGameOver adds the result before passing it to the end
		/// screen.
		/// </summary>
		BattleData battleData;
		bool isTuto;

		private void Awake()
		{
		}

		private void Start()
		{
			// Only runs when no ApplicationManager exists, so this object bootstraps itself as a
			// standalone session; otherwise the owner is expected to call Load, and the resume
			// handler, which uses the ApplicationManager, is registered. DontDestroyOnLoad keeps it
			// alive through the Single-mode scene load below.
			if (ApplicationManager.Instance == null)
			{
				DontDestroyOnLoad(this.gameObject);
				Load(null, false);
			}
			else
			{
				ApplicationCloseHandler.Instance.OnPause += OnApplicationPaused;
			}
		}

		/// <summary>
		/// The additive flag only chooses the mode of the first scene. With false, the utilities
		/// scene replaces the open scenes and every later scene is added to it. Each load starts
		/// inside the previous load's callback, so the views all exist before any of them is
		/// assigned.
		/// </summary>
		public void Load(System.Action callback, bool additive = true)
		{
			SceneLoader.Load(uiUtilsScene, () =>
			{
				Camera.main.gameObject.SetActive(false);
				BossService bs = Services.Instance.GetService<BossService>();
				bs.GetProgression(bossId => 
				{
					ViewLoader.Load<MapView>(mapScene, mv =>
					{
						ViewLoader.Load<SelectDeckView>(selectDeckScene, sds =>
						{
							ViewLoader.Load<EndGameView>(EndGameScene, egs =>
							{
								SceneLoader.Load<GameUIManager>(gameUIScene, gui =>
								{
									SceneLoader.Load<TutoView>(tutoScene, tv => 
									{
										mapView = mv;
										selectDeckView = sds;
										gameUI = gui;
										endGameView = egs;
										tutoView = tv;
										graphicManager = FindObjectOfType<GameGraphicManager>();
										// The caller's callback runs after the fields are assigned
										// but before the views are prepared or shown.
										callback?.Invoke();

										ProfileService ps = Services.Instance.GetService<ProfileService>();
										mapView.Prepare(bossId);
										// Removing the handler before adding it keeps a single
										// subscription if Load runs again on the same views.
										mapView.OnCanCloseMentor -= SetCanCloseMentor;
										mapView.OnCanCloseMentor += SetCanCloseMentor;
										mapView.OnTutoAsked -= ShowTuto;
										mapView.OnTutoAsked += ShowTuto;

										selectDeckView.Prepare(ps.Profile.decks);
										selectDeckView.OnCanCloseMentor -= SetCanCloseMentor;
										selectDeckView.OnCanCloseMentor += SetCanCloseMentor;
										selectDeckView.OnTutoAsked -= ShowTuto;
										selectDeckView.OnTutoAsked += ShowTuto;

										// The tutorial runs when the key is missing or stored as
										// 0. Any other stored value sends the player to the boss
										// map.
										isTuto = !PlayerPrefs.HasKey(GameTutoKeys.COMPLETED_GAME_TUTO) ||
											PlayerPrefs.GetInt(GameTutoKeys.COMPLETED_GAME_TUTO) == 0;
										tutoView.Prepare(() => { });

										if (isTuto)
										{
											StartTuto();
										}
										else
										{
											ShowBossMap();
										}
									}, LoadSceneMode.Additive);
								}, LoadSceneMode.Additive);
							}, LoadSceneMode.Additive);
						}, LoadSceneMode.Additive);
					}, LoadSceneMode.Additive);
				});
			}, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
		}

		private void ShowBossMap()
		{
			// The second callback handles leaving the map. Only a yes answer in the confirmation
			// popup opens the menu, and a no leaves the map as it is.
			mapView.Show(OnBossSelected, () => {
				PopupView popup = UtilsManager.Instance.CreatePopup();
				PopupViewData data = new PopupViewData {
					message = "Etes-vous sûr de vouloir revenir au menu ?",
					popupType = PopupType.dialog,
					noText = "Non",
					yesText = "Oui"
				};
				popup.Prepare(data);
				popup.Show(quit =>
				{
					if (quit)
					{
						ApplicationManager.Instance.OpenMenu();
					}
				}, null);
			});
		}

		private void OnBossSelected(BossData bossData)
		{
			// The parameter has the same name as the field, so this line stores the boss for the
			// deck callback below and for CreateAndStartGame.
			this.bossData = bossData;
			BossService bs = Services.Instance.GetService<BossService>();

			PopupView loader = UtilsManager.Instance.CreatePopup();
			PopupViewData data = new PopupViewData {
				message = "Récupération du deck du boss en cours",
				popupType = PopupType.loading
			};
			loader.Prepare(data);
			loader.Show();

			// The loading popup stays until the boss deck arrives, and the map is hidden only
			// then. Going back from deck selection calls ShowBossMap to show the map again.
			bs.GetDeck(deck => {
				loader.Hide();
				this.bossData.deck = deck;
				mapView.Hide();
				selectDeckView.Show(OnDeckSelected, () => ShowBossMap());
			}, bossData.BossId);

		}

		private void OnDeckSelected(Deck selectedDeck)
		{
			selectDeckView.Hide();
			CreateAndStartGame(selectedDeck);
		}

		private void StartTuto()
		{
			// The tutorial skips the map and deck selection. It takes the map's first boss and
			// uses the tutorial decks for both sides.
			mapView.gameObject.SetActive(false);
			selectDeckView.gameObject.SetActive(false);
			bossData = mapView.FirstBoss;
			BossService bs = Services.Instance.GetService<BossService>();
			bossData.deck = bs.GetTutoDeck();

			DeckService ds = Services.Instance.GetService<DeckService>();

			CreateAndStartGame(ds.GetTutoDeck());

		}

		private void CreateAndStartGame(Deck playerDeck)
		{
			// The handlers are subscribed, then the manager is set up with Init before CreateGame,
			// and StartGame comes last.
			gameManager.OnCanCloseMentor -= SetCanCloseMentor;
			gameManager.OnCanCloseMentor += SetCanCloseMentor;
			gameManager.OnShowTutoKey -= ShowTuto;
			gameManager.OnShowTutoKey += ShowTuto;
			gameManager.ShowDeltaStep -= ShowDeltaTutoStep;
			gameManager.ShowDeltaStep += ShowDeltaTutoStep;

			gameManager.Init(gameUI, graphicManager);

			ProfileService ps = Services.Instance.GetService<ProfileService>();
			battleData = new BattleData
			{
				bossId = bossData.BossId,
				bossSprite = bossData.BossSprite,
				playerDeck = playerDeck,
				isTuto = isTuto
			};
			PlayerSettings player1 = new PlayerSettings
			{
				deck = playerDeck,
				isLocalPlayer = true,
				id = 0,
				playerName = ps.Profile.user,
				playerAvatar = ps.Profile.avatar.headSprite,
				clan = ps.Profile.clan
			};
			// The boss side gets no name or clan, so those fields keep their default of null.
			PlayerSettings player2 = new PlayerSettings
			{
				deck = bossData.deck,
				isLocalPlayer = false,
				id = 1,
				playerAvatar = bossData.BossSprite
			};
			gameManager.CreateGame(player1, player2, OnGameOver, isTuto);
			gameManager.StartGame();
		}

		/// <summary>
		/// The nullable result is copied into battleData as it is. On the end screen, the first
		/// callback opens the menu when backToMenu is true and starts a new game when it is false.
		/// The second callback always opens the menu.
		/// </summary>
		private void OnGameOver(bool? isVictory)
		{
			battleData.isVictory = isVictory;
			endGameView.Prepare(battleData);
			endGameView.OnCanCloseMentor -= SetCanCloseMentor;
			endGameView.OnCanCloseMentor += SetCanCloseMentor;
			endGameView.OnShowTutoKey -= ShowTuto;
			endGameView.OnShowTutoKey += ShowTuto;
			endGameView.Show(backToMenu => {
				if (backToMenu)
				{
					ApplicationManager.Instance.OpenMenu();
				}
				else
				{
					ApplicationManager.Instance.OpenGame();
				}
			}, () => {
				ApplicationManager.Instance.OpenMenu();
			});
		}

		private void OnDestroy()
		{
			// The close handler may already be gone when this object is destroyed, so the null
			// check avoids dereferencing it.
			if (ApplicationCloseHandler.Instance != null)
			{
				ApplicationCloseHandler.Instance.OnPause -= OnApplicationPaused;
			}
		}

		private void OnApplicationPaused(bool isPaused)
		{
			// This only runs when the app resumes and the profile is not a demo profile. It
			// reloads the profile behind the loading screen. The success flag is not checked
			// before the trophy count is read.
			if (!isPaused)
			{
				ProfileService ps = Services.Instance.GetService<ProfileService>();
				if (!ps.Profile.isDemoProfile)
				{
					ApplicationManager.Instance.ShowLoadingScreen(() => {
						ps.GetProfile(success => {
							ApplicationManager.Instance.HideLoadingScreen();
							if (ps.Profile.unseenTrophies > 0)
							{
								PopupView popup = UtilsManager.Instance.CreatePopup();
								string message = "Vous avez un nouveau trophée, rendez-vous dans le menu principal, " +
                                    "section challenges pour l'admirer !";
								// One unseen trophy keeps the singular message, while a count such
								// as 3 builds the plural message with that number.
								if (ps.Profile.unseenTrophies > 1)
								{
									message = "Vous avez " + ps.Profile.unseenTrophies + " nouveaux trophées, " +
										"rendez-vous dans le menu principal, section challenges pour les admirer !";
								}

								PopupViewData data = new PopupViewData
								{
									message = message,
									popupType = PopupType.alert,
									yesText = "Ok"
								};
								popup.Prepare(data);
								popup.Show(result => { }, () => { });
							}
						}, false);
					}, true);
				}
			}
		}

		/// <summary>
		/// This method and the two below it pass the events from the views and the game manager on
		/// to the tutorial view.
		/// </summary>
		private void ShowTuto(string tutoKey, System.Action callback, bool hideAfterClick)
		{
			tutoView.ShowMentor(tutoKey, callback, hideAfterClick);
		}

		private void SetCanCloseMentor()
		{
			tutoView.SetCanCloseMentor();
		}

		private void ShowDeltaTutoStep(TutoStep step, System.Action callback)
		{
			tutoView.DeltaStep(step, callback);
		}
	}
}
