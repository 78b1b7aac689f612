/*
 * Runs the deck editing screen, from loading its views to saving the deck. When the scene is
 * opened on its own, Start launches it with an empty deck; otherwise it waits for StartState to be
 * called from outside. StartState loads the UI utils scene, Load then opens the editor, collection
 * picker and tutorial scenes one inside another's callback, and PrepareAndShow shows the editor
 * once the collection is ready. A save goes through SendDeckUpdate: success returns to the menu, a
 * 409 shows a name conflict alert, and any other failure offers a retry. Resuming the app
 * refreshes the profile and announces unseen trophies.
 */
using UnityEngine;
using quarefen.VSS;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.ui;
using System;
using quarefen.jalrolix.commons.models;
using quarefen.VSS.defaults;
using quarefen.management.game;
using quarefen.jalrolix.services;
using quarefen.scenesmanagement;
using quarefen.VSS.services;


namespace quarefen.jalrolix.decks {
	public class DeckAppState : MonoBehaviour {
		#region publicVars
		#endregion
		#region unity fields
		[Header("Scenes"), Scene]
		[SerializeField]
		SceneStruct deckEditorScene;
		[Scene]
		[SerializeField]
		SceneStruct collectionScene;
		[Scene]
		[SerializeField]
		SceneStruct uiUtilsScene;
		[Scene]
		[SerializeField]
		SceneStruct tutoScene;
		#endregion
		#region privateVars
		/// <summary>
		/// These three views are assigned only in Load's innermost callback, so PrepareAndShow and
		/// ShowTuto see null until all three scenes have loaded.
		/// </summary>
		DeckEditorView deckEditorView;
		CollectionPickerView collectionView;
		TutoView tutoView;
		ProfileService profileService;

		#endregion
		#region actions

		#endregion

		#region manager functions
		/// <summary>
		/// Without an ApplicationManager the scene was opened on its own, so it starts itself with
		/// an empty deck; otherwise StartState is expected from outside, and the resume refresh,
		/// which needs the ApplicationManager, is subscribed.
		/// </summary>
		public void Start() {
			if (!ApplicationManager.Instance) {
				this.StartState(new Deck() { name = "new deck" });
			} else {
				ApplicationCloseHandler.Instance.OnPause += this.OnApplicationPaused;
			}
		}

		/// <summary>
		/// The profile service is fetched before loading starts because PrepareAndShow reads its
		/// collection. The UI utils scene goes through LoadUIUtils (additive) under the
		/// ApplicationManager, and through SceneLoader when the scene runs on its own.
		/// </summary>
		public void StartState(Deck deck) {
			this.profileService = Services.Instance.GetService<ProfileService>();

			// load all views
			if (ApplicationManager.Instance) {
				ApplicationManager.Instance.LoadUIUtils(() => {
					this.Load(deck);
				}, UnityEngine.SceneManagement.LoadSceneMode.Additive);
			} else {
				SceneLoader.Load(this.uiUtilsScene, () => {
					this.Load(deck);
				});
			}
		}

		/// <summary>
		/// Each view scene starts loading only inside the previous one's callback, so the editor,
		/// picker and tutorial are ready together before anything is stored or shown.
		/// </summary>
		public void Load(Deck deck) {
			ViewLoader.Load<DeckEditorView>(this.deckEditorScene, (DeckEditorView dev) => {
				ViewLoader.Load<CollectionPickerView>(this.collectionScene, (cv) => {
					ViewLoader.Load<TutoView>(this.tutoScene, (tv) => {

						this.deckEditorView = dev;
						this.collectionView = cv;
						this.tutoView = tv;

						// Removing the handler before adding it leaves a single subscription even
						// if Load runs again on the same editor view.
						dev.OnShowTutoKey -= this.ShowTuto;
						dev.OnShowTutoKey += this.ShowTuto;

						this.PrepareAndShow(deck);
					});
				});
			});
		}


		void PrepareAndShow(Deck deck) {
			this.tutoView.Prepare(() => {

			});
			
			// The editor is given deck.Copy() and the collection picker instead of the passed deck
			// itself.
			this.deckEditorView.Prepare(new DeckEditorViewData() {
				deck = deck.Copy(),
				collectionPicker = this.collectionView
			});

			// The loading screen is hidden and the editor shown only from the picker's ready
			// callback; CollectionPickerView.Prepare calls it straight after filling its panel.
			this.collectionView.Prepare(this.profileService.Profile.collection, () => {
				if (ApplicationManager.Instance) {
					ApplicationManager.Instance.HideLoadingScreen();
				}
				this.deckEditorView.Show(this.OnDeckSaved, this.OnDeckDiscarded);
			});
		}

		/// <summary>
		/// The three popups are built and prepared once per save request and passed along, so a
		/// retry reuses the same instances.
		/// </summary>
		void OnDeckSaved(Deck deck) {
			PopupView loading = UtilsManager.Instance.CreatePopup();
			PopupViewData loadingData = new PopupViewData() {
				message = "Sauvegarde en cours",
				popupType = PopupType.loading
			};

			PopupView errorPopup = UtilsManager.Instance.CreatePopup();
			PopupViewData errorPopupData = new PopupViewData() {
				message = "Votre deck n'a pas pu être sauvegardé, voulez vous réessayer ?",
				noText = "Non",
				yesText = "Oui",
				popupType = PopupType.dialog
			};

			PopupView nameConflictPopup = UtilsManager.Instance.CreatePopup();
			PopupViewData nameConflictPopupData = new PopupViewData() {
				message = "Un autre de vos deck a le même nom, vous ne pouvez pas nommer celui ci de la même maniere.",
				yesText = "Ok",
				popupType = PopupType.alert
			};

			loading.Prepare(loadingData);
			errorPopup.Prepare(errorPopupData);
			nameConflictPopup.Prepare(nameConflictPopupData);

			this.SendDeckUpdate(deck, loading, errorPopup, nameConflictPopup);
		}

		void SendDeckUpdate(Deck deck, PopupView loading, PopupView errorPopup, PopupView nameConflictPopup) {
			DeckService deckService = Services.Instance.GetService<DeckService>();

			loading.Show();
			// Outcome by callback values: success opens the menu; success false with errorCode 409
			// only shows the name alert and leaves the editor open; any other code, such as 500,
			// shows the retry dialog.
			deckService.UpdateDeck(deck, (bool success, int errorCode) => {
				loading.Hide();

				if (success) {
					ApplicationManager.Instance.OpenMenu();
					return;
				} else if (errorCode == 409) {
					nameConflictPopup.Show((bool submit) => { }, () => { });
					return;
				}

				// Yes calls SendDeckUpdate again with the same deck and popups, which shows the
				// loading popup again; No and the second callback both return to the menu.
				errorPopup.Show((bool retry) => {
					if (retry) {
						this.SendDeckUpdate(deck, loading, errorPopup, nameConflictPopup);
					} else {
						ApplicationManager.Instance.OpenMenu();
					}
				}, () => {
					ApplicationManager.Instance.OpenMenu();
				});
			});
		}

		void OnDeckDiscarded() {
			ApplicationManager.Instance.OpenMenu();
		}

		#endregion
		#region private functions
		void OnDestroy() {
			// Undoes the pause subscription that Start adds when an ApplicationManager exists.
			ApplicationCloseHandler.Instance.OnPause -= this.OnApplicationPaused;
		}

		/// <summary>
		/// Acts only on resume (isPaused false) and only for non-demo profiles. The loading screen
		/// is hidden whether or not GetProfile succeeded, and with unseenTrophies at 3 the plural
		/// text reads "Vous avez 3 nouveaux trophées...".
		/// </summary>
		void OnApplicationPaused(bool isPaused) {
			if (!isPaused) {
				ProfileService ps = Services.Instance.GetService<ProfileService>();
				if (!ps.Profile.isDemoProfile) {
					ApplicationManager.Instance.ShowLoadingScreen(() => {
						ps.GetProfile(
							(bool success) => {
								ApplicationManager.Instance.HideLoadingScreen();
								if (ps.Profile.unseenTrophies > 0) {
									PopupView trophyPopup = UtilsManager.Instance.CreatePopup();
									string trophyFormatMessage = "Vous avez un nouveau trophée, rendez-vous dans le menu principal, section challenges pour l'admirer !";
									if (ps.Profile.unseenTrophies > 1) {
										trophyFormatMessage = "Vous avez " + ps.Profile.unseenTrophies + " nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !";
									}
									PopupViewData trophyPopupData = new PopupViewData() {
										message = trophyFormatMessage,
										popupType = PopupType.alert,
										yesText = "Ok"
									};
									trophyPopup.Prepare(trophyPopupData);
									trophyPopup.Show((bool result) => { }, () => { });
								}
							},
							false
						);
					}, true);
				}
			}
		}

		/// <summary>
		/// Forwards the editor's tutorial request to the tutorial view, then allows the mentor to
		/// be closed.
		/// </summary>
		void ShowTuto(string tutoKey, Action callback, bool hideAfterClick) {
			this.tutoView.ShowMentor(tutoKey, callback, hideAfterClick);
			this.tutoView.SetCanCloseMentor();
		}

		#endregion
	}
}
