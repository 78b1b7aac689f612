/*
 * Lists the player's decks as DeckUI tiles, keeps one selected and previewed, and exposes the add,
 * edit and delete buttons as events. Init rebuilds every tile from a deck list and selects the
 * last deck. The click handler that CreateDeckUI gives each tile moves the selection and the
 * preview. Button clicks go through ShowConnectionWall before any event fires, and edit and delete
 * fire only while a deck is selected. With no decks, a placeholder text replaces the preview and
 * the edit and delete buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using quarefen.jalrolix.commons.models;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.decks.ui
{
    public class DecksPanel : MonoBehaviour
    {
        [Header("Panels")]
        [SerializeField]
        private Button addDeck = null;
        public event Action OnAddDeckButton = null;

        [SerializeField]
        private Button editDeck = null;
        [SerializeField]
        private Button deleteDeck = null;
        [SerializeField]
        private Button rulesButton = null;

        [SerializeField]
        private GameObject decksParent = null;

        [SerializeField]
        private DeckPreviewPanel deckPreviewPanel = null;

        [SerializeField]
        private TextMeshProUGUI noDeckText = null;

        [Header("Templates")]
        [SerializeField]
        private DeckUI deckUITemplate = null;

        /// <summary>
        /// Holds the deck chosen last, either by Init or by a tile click. It is null when Init
        /// received an empty list.
        /// </summary>
        public Deck SelectedDeck
        {
            get
            {
                return selectedDeck;
            }
        }

        public event Action<Deck> OnEditDeckButton = null;
        public event Action<Deck> OnDeleteDeckButton = null;

        private Deck selectedDeck;
        private List<DeckUI> deckUIs = new List<DeckUI>();

        private void Awake()
        {
            // Each button is optional, and a missing reference skips wiring it.
            if (addDeck)
            {
                addDeck.onClick.AddListener(() =>
                {
                    // The event fires only from inside the callback given to ShowConnectionWall,
                    // so whether it fires depends on that method.
                    UtilsManager.Instance.ShowConnectionWall(() =>
                    {
                        if (OnAddDeckButton != null)
                        {
                            OnAddDeckButton();
                        }
                    });
                });
            }
            if (editDeck)
            {
                editDeck.onClick.AddListener(() =>
                {
                    UtilsManager.Instance.ShowConnectionWall(() =>
                    {
                        if (selectedDeck != null)
                        {
                            if (OnEditDeckButton != null)
                            {
                                OnEditDeckButton(selectedDeck);
                            }
                        }
                    });

                });
            }
            if (deleteDeck)
            {
                deleteDeck.onClick.AddListener(() =>
                {
                    UtilsManager.Instance.ShowConnectionWall(() =>
                    {
                        if (selectedDeck != null)
                        {
                            if (OnDeleteDeckButton != null)
                            {
                                OnDeleteDeckButton(selectedDeck);
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Init can be called again, as after a deletion. The rules listener is replaced rather
        /// than added again, and old tiles are destroyed before the new ones are built.
        /// </summary>
        public void Init(List<Deck> decks)
        {
            if (rulesButton != null)
            {
                rulesButton.onClick.RemoveAllListeners();
                rulesButton.onClick.AddListener(() =>
                {
                    UtilsManager.Instance.ShowRules();
                });
            }
            foreach (DeckUI ui in deckUIs)
            {
                Destroy(ui.gameObject);
            }
            deckUIs.Clear();
            Deck selected = null;
            DeckUI selectedUI = null;
            // After the loop, selected and selectedUI refer to the last deck. For decks A, B, C,
            // deck C is selected and previewed. Because each new tile is moved to first sibling,
            // C's tile is also at the top of the list.
            for (int i = 0; i < decks.Count; i++)
            {
                Deck deck = decks[i];
                DeckUI dui = CreateDeckUI(deck);
                dui.SetSelected(false);
                deckUIs.Add(dui);
                selected = deck;
                selectedUI = dui;
            }
            this.selectedDeck = selected;
            if (selectedUI != null)
            {
                selectedUI.SetSelected(true);
            }
            if (decks.Count > 0)
            {
                if (noDeckText)
                {
                    noDeckText.gameObject.SetActive(false);
                }
                deckPreviewPanel.gameObject.SetActive(true);
                // This previews the same last deck that was just marked as selected.
                deckPreviewPanel.PreviewDeck(decks.Last());
                if (editDeck)
                {
                    editDeck.gameObject.SetActive(true);
                }
                if (deleteDeck)
                {
                    deleteDeck.gameObject.SetActive(true);
                }
            }
            else
            {
                // deckPreviewPanel is used without a null check on both branches, unlike the
                // buttons and the text.
                deckPreviewPanel.gameObject.SetActive(false);
                if (noDeckText)
                {
                    noDeckText.gameObject.SetActive(true);
                }
                if (editDeck)
                {
                    editDeck.gameObject.SetActive(false);
                }
                if (deleteDeck)
                {
                    deleteDeck.gameObject.SetActive(false);
                }
            }
        }

        private DeckUI CreateDeckUI(Deck deck)
        {
            DeckUI dui = Instantiate(deckUITemplate, decksParent.transform, false);
            dui.Init(deck);
            // The closure captures this dui, so a click selects it and deselects every other tile
            // in deckUIs.
            dui.OnClick += (d) =>
            {
                selectedDeck = d;
                deckPreviewPanel.PreviewDeck(d);
                dui.SetSelected(true);
                deckUIs.ForEach((otherDui) =>
                {
                    if (otherDui != dui)
                    {
                        otherDui.SetSelected(false);
                    }
                });
            };
            // Each new tile becomes first sibling, so decks added later appear above earlier ones.
            dui.transform.SetAsFirstSibling();
            return dui;
        }
    }
}
