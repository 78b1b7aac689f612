/*
 * Drives the application through its states by loading the matching scene for each state and
 * reacting to service callbacks. Startup replaces the open scenes with the startup scene, adds the
 * services scene, and authenticates; success leads to the initiation check, and failure leads to
 * Login. After login or initiation, profile data is fetched behind the loading screen, and success
 * opens the menu. ShowLoadingScreen and LoadUIUtils cache the Scene handles they load in
 * utilsScreen and loadingScreen, so later calls reuse an already loaded scene instead of loading
 * it again.
 */
using quarefen.scenesmanagement;
using quarefen.statemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using quarefen.jalrolix.login;
using quarefen.jalrolix.initiation;
using quarefen.jalrolix.main;
using quarefen.jalrolix.services;
using quarefen.jalrolix.game;
using System;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.jalrolix.decks;
using quarefen.jalrolix.commons.models;

namespace quarefen.jalrolix
{
    public class ApplicationManager : StateMachine<ApplicationState>
    {
		/// <summary>
		/// Editor-only helper run from the component's context menu. It removes every PlayerPrefs
		/// key and value.
		/// </summary>
		[ContextMenu("Reset Keys")]
		private void ResetKeys()
		{
			PlayerPrefs.DeleteAll();
		}

		/// <summary>
		/// Helper scenes used across states: UI utilities for popups, the loading screen and the
		/// services scene.
		/// </summary>
		[Header("Commons Scenes")]
        [Scene, SerializeField]
        SceneStruct uiUtilsScene;
        [Scene, SerializeField]
        SceneStruct loadingScene;
        [Scene, SerializeField]
        SceneStruct servicesScene;

		/// <summary>
		/// One scene per application state, each loaded when that state is entered or opened.
		/// </summary>
		[Header("AppStates")]
		[Scene, SerializeField]
		SceneStruct startupScene;
		[Scene, SerializeField]
		SceneStruct initiationStateScene;
        [Scene, SerializeField]
        SceneStruct loginStateScene;
        [Scene, SerializeField]
        SceneStruct menuStateScene;
        [Scene, SerializeField]
        SceneStruct gameStateScene;
        [Scene, SerializeField]
        SceneStruct deckStateScene;

        private static ApplicationManager instance;
        /// <summary>
        /// A default Scene reports isLoaded as false, which is how LoadUIUtils and
        /// ShowLoadingScreen detect the first call.
        /// </summary>
        private Scene utilsScreen;
        private Scene loadingScreen;

		//==================================================================
		// Propriétés publiques
		//==================================================================  
		public static ApplicationManager Instance
		{
			// Lazily searches the loaded scenes when the static field is empty. It can still
			// return null after logging a warning.
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<ApplicationManager>();
					if (!instance)
					{
						Debug.LogWarning("There is no ApplicationManager but one script is trying to access it");
					}
				}
				return instance;
			}
		}

		//==================================================================
		// Fonctions internes utilisées par le moteur
		//==================================================================  
		private void Awake()
        {
            // DontDestroyOnLoad runs before the duplicate check, so the manager survives
            // Single-mode loads such as the startup scene and the default loading screen. A
            // duplicate destroys only this component and leaves its GameObject in place.
            DontDestroyOnLoad(gameObject);
            if (instance != null)
            {
                if (instance != this)
                {
                    Destroy(this);
                }
            }
            else
            {
                instance = this;
            }
        }

        private void Start()
        {
            // Start runs after Awake, so the singleton field is settled before the first state
            // change.
            SetState(ApplicationState.Startup);
        }

        /// <summary>
        /// Services are added only in the callback of the startup scene load, so they exist by the
        /// time Startup_Process asks Services.Instance for them.
        /// </summary>
        private void Startup_EnterState()
        {
			// On démarre le jeu, on affiche donc la startupscene
			SceneLoader.Load(startupScene, ()=>
			{
				// Puis on se charge les services, et on se met a jour lors du callback
				SceneLoader.Load(servicesScene , () =>
				{
					Startup_Process();
				}, LoadSceneMode.Additive);
			}, LoadSceneMode.Single);
        }
        
		/// <summary>
		/// Authentication success skips the login scene and goes straight to OnLoginOver. Failure
		/// enters the Login state.
		/// </summary>
		private void Startup_Process()
		{
            RESTService rs = Services.Instance.GetService<RESTService>();
            rs.Authenticate((bool success) =>
            {
                if (success)
                {
                    OnLoginOver();
                }
                else
                {
                    SetState(ApplicationState.Login);
                }
            });
		}

        public void OpenLogin()
        {
            SetState(ApplicationState.Login);
        }

        /// <summary>
        /// The login scene is added on top of the current scenes. The LoginState it yields is not
        /// used here.
        /// </summary>
        private void Login_EnterState()
        {
            SceneLoader.Load<LoginState>(loginStateScene, (LoginState ls) =>
                                         {

                                         }, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Public entry after a successful login, and also reached from Startup_Process. It asks
        /// InitiationService whether the initiation step must run, then routes through
        /// OnInitiationStateRetrieved.
        /// </summary>
        public void OnLoginOver()
        {
            InitiationService initiationService = Services.Instance.GetService<InitiationService>();
            initiationService.GetInitiationState(OnInitiationStateRetrieved);
        }

        public void OnDemoStarted()
        {
            // DemoDataRetrieve differs from DataRetrieve only in passing true as the last argument
            // to GetProfile.
            SetState(ApplicationState.DemoDataRetrieve);
        }
        
        private void OnInitiationStateRetrieved(InitiationStateResult result)
        {
            // The result picks the next state. When shouldTriggerInitiationStep is true the
            // initiation scene is shown; otherwise data retrieval starts directly.
            if (result.shouldTriggerInitiationStep)
            {
                SetState(ApplicationState.Initiation);
            }
            else
            {
                SetState(ApplicationState.DataRetrieve);
            }
        }
        
        private void Initiation_EnterState()
        {
            // The loading screen is shown first, and the initiation scene is added only once it is
            // up.
            ShowLoadingScreen(() =>
            {
                SceneLoader.Load<InitiationState>(initiationStateScene, (InitiationState inis) =>
                {
                }, LoadSceneMode.Additive);
            });
        }

        
        public void OnInitiationOver()
        {
            SetState(ApplicationState.DataRetrieve);
        }

        private void DataRetrieve_EnterState()
        {
            ShowLoadingScreen(() =>{
                PerformDataRetrieve();
            });
        }

        /// <summary>
        /// Fetches the profile with false as the last argument. On failure, it loads the UI
        /// utilities scene and shows a yes/no popup. Yes calls this method again, which allows any
        /// number of retries. No, or the popup's second callback, returns to Login.
        /// </summary>
        private void PerformDataRetrieve()
        {
            ProfileService ps = Services.Instance.GetService<ProfileService>();
            ps.GetProfile((bool success) =>
            {
                if (success)
                {
                    OpenMenu();
                }
                else
                {
                    Debug.Log("Display error popup");
                    LoadUIUtils(() => {
                        PopupView pop = UtilsManager.Instance.CreatePopup();
                        PopupViewData pdata = new PopupViewData()
                        {
                            message = "Une erreur est survenue, voulez vous réessayer ?",
                            popupType = PopupType.dialog,
                            yesText = "Oui",
                            noText = "Non"
                        };
                        pop.Prepare(pdata);
                        pop.Show((bool retry) => {
                            if (retry)
                            {
                                PerformDataRetrieve();
                            }
                            else
                            {
                                SetState(ApplicationState.Login);
                            }
                        },() => {
                            SetState(ApplicationState.Login);
                        });
                    }, LoadSceneMode.Additive);
                }
            }, false);
        }



        private void DemoDataRetrieve_EnterState()
        {
            ShowLoadingScreen(() =>
            {
                PerformDemoRetrieve();
            });
        }

        /// <summary>
        /// Same flow as PerformDataRetrieve, but GetProfile receives true and a retry re-enters
        /// this method.
        /// </summary>
        private void PerformDemoRetrieve()
        {
            ProfileService ps = Services.Instance.GetService<ProfileService>();
            ps.GetProfile((bool success) =>
            {
                if (success)
                {
                    OpenMenu();
                }
                else
                {
                    Debug.Log("Display error popup");
                    LoadUIUtils(() => {
                        PopupView pop = UtilsManager.Instance.CreatePopup();
                        PopupViewData pdata = new PopupViewData()
                        {
                            message = "Une erreur est survenue, voulez vous réessayer ?",
                            popupType = PopupType.dialog,
                            yesText = "Oui",
                            noText = "Non"
                        };
                        pop.Prepare(pdata);
                        pop.Show((bool retry) => {
                            if (retry)
                            {
                                PerformDemoRetrieve();
                            }
                            else
                            {
                                SetState(ApplicationState.Login);
                            }
                        },() => {
                            SetState(ApplicationState.Login);
                        });
                    }, LoadSceneMode.Additive);
                }
            }, true);
        }

        public void OpenMenu()
        {
            // The state switches before the loading screen appears. The menu scene is then added
            // once the loading screen is shown.
            SetState(ApplicationState.Menu);
            ShowLoadingScreen(() =>
            {
                SceneLoader.Load<MainMenuState>(menuStateScene, (MainMenuState menuState) =>
                                                {
                }, LoadSceneMode.Additive);
            });
        }

        public void OpenGame()
        {
            SetState(ApplicationState.Game);
            ShowLoadingScreen(() =>
            {
                SceneLoader.Load<GameAppState>(gameStateScene, (GameAppState gameState) =>
                {
                    // HideLoadingScreen runs only in the callback of gameState.Load, so the
                    // loading screen covers the whole game load.
                    gameState.Load(() => 
                    {
                        HideLoadingScreen();
                    }, true);
                }, LoadSceneMode.Additive);
            });
        }

        public void EditDeck(Deck deck)
        {
            SetState(ApplicationState.Deck);
			ShowLoadingScreen(() =>
			{
				SceneLoader.Load<DeckAppState>(deckStateScene, (DeckAppState ds) =>
				{
					// The deck is handed to the deck state only after its scene has finished
					// loading.
					ds.StartState(deck);
				}, LoadSceneMode.Additive);
			});
        }
        
        /// <summary>
        /// Both paths make the utilities scene active before the callback runs. GameObjects created
        /// in the callback, such as popups from UtilsManager, therefore land in that scene.
        /// </summary>
        public void LoadUIUtils(Action callback, LoadSceneMode loadmode = LoadSceneMode.Additive)
        {
            if (!utilsScreen.isLoaded)
            {
                SceneLoader.Load(uiUtilsScene, (Scene s) =>
                                 {
                                     utilsScreen = s;
                                     SceneManager.SetActiveScene(utilsScreen);
                                     if (callback != null)
                                     {
                                         callback();
                                     }
                                 }, loadmode);
            }
            else
            {
                SceneManager.SetActiveScene(utilsScreen);
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// By default the loading scene loads in Single mode, which unloads the other open scenes.
        /// forceOverlay adds it on top instead. When the scene is already loaded, the callback runs
        /// at once.
        /// </summary>
        public void ShowLoadingScreen(Action onLoadingShown, bool forceOverlay = false)
        {
            if (!loadingScreen.isLoaded)
            {
                SceneLoader.Load(loadingScene, (Scene s) =>
                                 {
                                     loadingScreen = s;
                                     if (onLoadingShown != null)
                                     {
                                         onLoadingShown();
                                     }
                                 }, forceOverlay ? LoadSceneMode.Additive : LoadSceneMode.Single);
            }
            else
            {
                if (onLoadingShown != null)
                {
                    onLoadingShown();
                }
            }
        }

        /// <summary>
        /// The unload is asynchronous and has no completion callback. Once it finishes, the cached
        /// handle reports isLoaded as false, so the next ShowLoadingScreen loads the scene again.
        /// </summary>
        public void HideLoadingScreen()
        {
            if (loadingScreen.isLoaded)
            {
                SceneManager.UnloadSceneAsync(loadingScreen);
            }
        }
    }	
}
