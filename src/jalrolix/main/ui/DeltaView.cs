/*
 * A slide view that switches between the player's delta collection and deck list and passes deck
 * actions on to the application. Prepare wires the two tab buttons. When a ProfileService exists,
 * it also fills both panels from the profile and subscribes to the deck panel's add, edit and
 * delete events, with the deck list hidden. Showing the deck list pushes a back-button mapping,
 * and returning by the collection tab pops it. Deleting asks for confirmation, shows a loading
 * popup while DeckService deletes, then rebuilds the deck list.
 */
using System;
using DG.Tweening;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.main.ui;
using quarefen.jalrolix.services;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class DeltaView : SlideView
    {
        [Header("UI")]
        [SerializeField]
        private CollectionPanel collectionPanel = null;
        [SerializeField]
        private DecksPanel decksPanel = null;

        [SerializeField]
        private Button collectionButton = null;
        [SerializeField]
        private Button decksButton = null;

        [SerializeField]
        private DeltaZoomPanel deltaZoom = null;

        public event Action<string, Action, bool> OnShowTutoKey = null;

        /// <summary>
        /// Listeners are added here, not replaced, so each extra call to Prepare adds another set
        /// of handlers.
        /// </summary>
        public override void Prepare(Action callback)
        {
            ProfileService profileService = null;
            // Without Services, only the tab buttons are wired and both panels are left as they
            // are.
            if (Services.Instance != null)
            {
                profileService = Services.Instance.GetService<ProfileService>();
            }

            collectionButton.onClick.AddListener(() =>
            {
                // Drops the back mapping pushed by ShowDecks, since returning to the collection
                // makes it obsolete; with the collection already shown there is none.
                if (decksPanel.gameObject.activeSelf) Services.Instance.GetService<BackButtonService>().PopLast();
                ShowCollection();
            });
            decksButton.onClick.AddListener(() =>
            {
                ShowDecks();
            });

            if (profileService != null)
            {
                collectionPanel.OnSelectDelta += (delta) =>
                {
                    // Zooming from the collection needs no callback after the zoom hides.
                    deltaZoom.Show(delta, null);
                };
                collectionPanel.Init(profileService.Profile.collection, new CollectionFilter());
                decksPanel.Init(profileService.Profile.decks);
                // The collection is the tab shown first.
                decksPanel.gameObject.SetActive(false);
                decksPanel.OnAddDeckButton += AddNewDeck;
                decksPanel.OnEditDeckButton += EditDeck;
                decksPanel.OnDeleteDeckButton += DeleteDeck;
            }

            base.Prepare(callback);
        }

        public override void Show(Action callback)
        {
            // OnShowTutoKey is invoked with no null check, so it needs a subscriber before Show
            // runs while this key is unset. The tutorial keeps showing until its callback stores
            // the PlayerPrefs flag.
            if (!PlayerPrefs.HasKey(MenuTextKeys.collectionKey1))
            {
                OnShowTutoKey(MenuTextKeys.collectionKey1, () =>
                {
                    PlayerPrefs.SetInt(MenuTextKeys.collectionKey1, 1);
                }, true);
            }
            base.Show(callback);
        }

        private void EditDeck(Deck deck)
        {
            ApplicationManager.Instance.EditDeck(deck);
        }

        private void AddNewDeck()
        {
            // A new deck opens in the same editor as existing decks, with a default name and id
            // -1.
            ApplicationManager.Instance.EditDeck(new Deck() { name = "Nouveau Deck", id = -1 });
        }

        private void ShowDecks()
        {
            // While the deck list is shown, back returns to the collection instead of leaving the
            // view; the mapping is pushed once, when the list is first shown.
            if (!decksPanel.gameObject.activeSelf) Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
            {
                ShowCollection();
            });
            collectionPanel.gameObject.SetActive(false);
            decksPanel.gameObject.SetActive(true);
        }

        private void ShowCollection()
        {
            decksPanel.gameObject.SetActive(false);
            collectionPanel.gameObject.SetActive(true);
        }

        private void DeleteDeck(Deck deck)
        {
            PopupView popup = UtilsManager.Instance.CreatePopup();
            PopupViewData popupViewData = new PopupViewData() { message = "Etes vous sûr de vouloir supprimer ce deck ?", noText = "Annuler", yesText = "Oui", popupType = PopupType.dialog };
            popup.Prepare(popupViewData);
            popup.Show((confirm) =>
            {
                if (confirm)
                {
                    PopupView loading = UtilsManager.Instance.CreatePopup();
                    PopupViewData loadingData = new PopupViewData() { message = "Suppression en cours", popupType = PopupType.loading };
                    loading.Prepare(loadingData);
                    loading.Show();
                    DeckService deckService = Services.Instance.GetService<DeckService>();
                    // Whatever success is, the loading popup closes and the list is rebuilt from
                    // the profile's decks. This rebuild resets the selection to the last deck.
                    deckService.DeleteDeck(deck, (success) =>
                    {
                        loading.Hide();
                        ProfileService profileService = Services.Instance.GetService<ProfileService>();
                        decksPanel.Init(profileService.Profile.decks);
                    });
                }
            }, () => { });
        }

        /// <summary>
        /// Refreshes the collection panel from the profile. It does nothing when Services or the
        /// ProfileService is missing.
        /// </summary>
        public void UpdateCollection()
        {
            ProfileService profileService = null;
            if (Services.Instance != null)
            {
                profileService = Services.Instance.GetService<ProfileService>();
            }

            if (profileService != null)
            {
                collectionPanel.UpdateDisplay(profileService.Profile.collection);
            }
        }
    }
}
