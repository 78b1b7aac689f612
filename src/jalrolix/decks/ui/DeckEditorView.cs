/*
 * Edits a Deck laid out as 3 stacks of 4 slots: each slot has a DeltaEditor, and each placed Delta
 * gets its own DeltaUI instance. Prepare stores the view data, creates the popup and fills the
 * editors from Deck.Stacks; Show then sets the submit and cancel callbacks and takes over the back
 * button. Adding, swapping, moving and deleting deltas writes Deck.Stacks first and then updates
 * the matching editor, so the model and the UI stay in step. Saving checks the deck and asks for
 * confirmation before passing it to onSubmit; leaving goes through DiscardDeck.
 */
using UnityEngine.UI;
using quarefen.jalrolix.commons.models;
using quarefen.VSS;
using quarefen.jalrolix.commons.ui;
using System.Collections.Generic;
using quarefen.VSS.defaults;
using System.Linq;
using quarefen.VSS.services;
using quarefen.jalrolix.services;
using TMPro;
using UnityEngine;

namespace quarefen.jalrolix.decks.ui
{
    [System.Serializable]
    public class DeckEditorViewData
    {
        public Deck deck;
        public CollectionPickerView collectionPicker;
    }

    /// <summary>
    /// Prepare must run before Show, SaveDeck or DiscardDeck, because it creates the popup they
    /// use.
    /// </summary>
    public class DeckEditorView : FormView<DeckEditorViewData, Deck>
    {
        public event System.Action<string, System.Action, bool> OnShowTutoKey;
        
        [SerializeField]
        DeltaUI deltaUITemplate;

        [SerializeField]
        BinPanel binPanel;

        [SerializeField]
        List<DeltaEditor> deltaEditors;

        [SerializeField]
        Transform topMostTransform;

        [SerializeField]
        TextMeshProUGUI deckName;

        [SerializeField]
        Button saveButton;

        [SerializeField]
        Button cancelButton;

        [SerializeField]
        Button renameButton;

        [SerializeField]
        RenamePanel renamePanel;

        System.Action<Deck> onSubmit;
        System.Action onCancel;

        PopupView popup;

        Deck Deck { get { return viewData.deck; } set { viewData.deck = value; } }
        CollectionPickerView CollectionPicker { get { return viewData.collectionPicker; } }

        public void Awake()
        {
            // The bin only becomes visible while a delta is being dragged (see OnBeginDragDelta),
            // so this handler only fires for drags that started in this view.
            binPanel.OnDeleteDelta += OnDeleteDelta;
            saveButton.onClick.AddListener(SaveDeck);
            cancelButton.onClick.AddListener(() =>
            {
                // Removes the back mapping before discarding, which matches the state DiscardDeck
                // assumes when the user declines and it maps the back button again.
                Services.Instance.GetService<BackButtonService>().PopLast();
                DiscardDeck();
            });
            renameButton.onClick.AddListener(RenameDeck);

            foreach (var editor in deltaEditors)
            {
                editor.OnSwitchDelta += SwitchDelta;
                editor.OnAddDelta += OnAddDeltaButton;
            }

            binPanel.gameObject.SetActive(false);
            
        }


        public override void Prepare(DeckEditorViewData data)
        {
            // A new popup is created on each Prepare and reused by every dialog of this session.
            popup = UtilsManager.Instance.CreatePopup();
            viewData = data;

            InitDeck();
        }

        /// <summary>
        /// Walks every stack index 0..2 and position 0..3, finds the editor for that slot and gives
        /// it a DeltaUI. Null slots leave the editor untouched.
        /// </summary>
        void InitDeck()
        {
            deckName.text = Deck.name;

            var stacks = Deck.Stacks;

            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    var editor = deltaEditors.Find((de) => de.Stack == i && de.Position == j);
                    if (stacks[i][j] != null)
                    {
                        editor.SetDelta(CreateDeltaUI(stacks[i][j]));
                    }
                }
            }
        }

        /// <summary>
        /// Each delta gets a fresh DeltaUI instance. Its drag events show and hide the bin panel.
        /// </summary>
        DeltaUI CreateDeltaUI(Delta delta)
        {
            var deltaUI = Instantiate(deltaUITemplate);
            deltaUI.Delta = delta;
            deltaUI.switchOnClick = true;
            deltaUI.TopMostTransform = topMostTransform;
            deltaUI.BeginDrag += OnBeginDragDelta;
            deltaUI.EndDrag += OnEndDragDelta;
            deltaUI.Draggable = true;
            return deltaUI;
        }

        public override void Show(System.Action<Deck> onSubmit, System.Action onCancel)
        {
            this.onSubmit = onSubmit;
            this.onCancel = onCancel;
            // The tutorial only appears while its PlayerPrefs key is missing. The callback sets
            // the key, so it is not shown again after that.
            if(!PlayerPrefs.HasKey(MenuTextKeys.deckEditKey1)){
                OnShowTutoKey(MenuTextKeys.deckEditKey1, ()=>{
                    PlayerPrefs.SetInt(MenuTextKeys.deckEditKey1,1);
                }, true);
            }

            var backButtonService = Services.Instance.GetService<BackButtonService>();
            // Earlier back actions are cleared so that, while this view is open, the back button
            // leads only to DiscardDeck.
            backButtonService.ClearBackActions();
            backButtonService.MapBackButton(() =>
            {
                DiscardDeck();
            });
        }

        public override void Hide()
        {

        }

        void RenameDeck()
        {
            renamePanel.Show(Deck.name, (newName) =>
            {

                Deck.name = newName;
                deckName.text = newName;
            });
        }

        /// <summary>
        /// Each rule is checked in order, and only the first failing rule shows its alert: the deck
        /// must have no empty slot, and no back Bonus other than Bonus.Start may hold the same
        /// BonusValue more than twice. Demo profiles cannot save. Otherwise a yes/no dialog calls
        /// onSubmit only on yes.
        /// </summary>
        void SaveDeck()
        {
            bool incompleteDeck = false;

            // Counts deltas per back Bonus, then per BonusValue. For example, three deltas whose
            // backs share the same non-Start Bonus and BonusValue give a count of 3, which is over
            // 2 and blocks the save.
            var bonusMap = new Dictionary<Bonus,Dictionary<BonusValue, int>>();

            foreach(var delta in Deck.Deltas)
            {
                // One empty slot is enough to make the deck incomplete, so counting stops here.
                if (delta == null)
                {
                    incompleteDeck = true;
                    break;
                }
                if (bonusMap.ContainsKey(delta.Back.Bonus))
                {
                    if(bonusMap[delta.Back.Bonus].ContainsKey(delta.Back.BonusValue))
                    {
                        bonusMap[delta.Back.Bonus][delta.Back.BonusValue]++;
                    }
                    else
                    {
                        bonusMap[delta.Back.Bonus].Add(delta.Back.BonusValue, 1);
                    }
                }
                else
                {
                    bonusMap.Add(delta.Back.Bonus, new Dictionary<BonusValue, int>());
                    bonusMap[delta.Back.Bonus].Add(delta.Back.BonusValue, 1);
                }
            }

            if(incompleteDeck)
            {
                popup.Prepare(new PopupViewData()
                {
                    message = "Impossible de sauvegarder ce deck car il n'est pas complet",
                    yesText = "Ok",
                    popupType = PopupType.alert
                });
                popup.Show((r) => { }, () => { });
            }
            else if (bonusMap.Any((bv) => { return bv.Value.Any((ic) => ic.Value > 2) && bv.Key != Bonus.Start; }))
            {
                popup.Prepare(new PopupViewData()
                {
                    message = "Vous ne pouvez pas avoir plus de 2 fois la même valeur de bonus dans votre deck !",
                    yesText = "Ok",
                    popupType = PopupType.alert
                });
                popup.Show((r) => { }, () => { });
            }
            else
            {
                var profileService = Services.Instance.GetService<ProfileService>();

                if(profileService.Profile.isDemoProfile)
                {
                    popup.Prepare(new PopupViewData()
                    {
                        message = "Ce deck ne peut pas être sauvegardé car vous êtes en mode démo",
                        yesText = "ok",
                        popupType = PopupType.alert
                    });
                    popup.Show((r) => { }, () => { });
                }
                else
                {
                    popup.Prepare(new PopupViewData()
                    {
                        message = "Êtes vous sûrs que vous voulez sauvegarder ce deck",
                        noText = "non",
                        yesText = "oui",
                        popupType = PopupType.dialog
                    });
                    popup.Show((r) =>
                    {
                        if (r)
                        {
                            // Only a "yes" answer submits. A "no" answer leaves the editor open
                            // with its changes kept.
                            onSubmit(Deck);
                        }
                    }, () => { });
                }
                
            }

            
            
        }

        /// <summary>
        /// Demo profiles leave without a prompt; others must confirm before losing their changes.
        /// The back mapping was consumed on the way here, so declining maps it again.
        /// </summary>
        void DiscardDeck()
        {
            var profileService = Services.Instance.GetService<ProfileService>();
            if(profileService.Profile.isDemoProfile)
            {
                onCancel();
            }
            else
            {
                popup.Prepare(new PopupViewData()
                {
                    message = "Tous les changements faits à ce deck seront perdus, Valider ?",
                    noText = "non",
                    yesText = "oui",
                    popupType = PopupType.dialog
                });
                popup.Show((r) =>
                {
                    if (r)
                    {
                        onCancel();
                    }
                    else
                    {
                        // Both the "no" answer and the popup's second callback map DiscardDeck
                        // again, so a later back press asks once more.
                        Services.Instance.GetService<BackButtonService>().MapBackButton(DiscardDeck);
                    }
                }, () => { Services.Instance.GetService<BackButtonService>().MapBackButton(DiscardDeck); });
            }
            
        }

        void OnBeginDragDelta()
        {
            // Shows the bin as the drop target for deleting the dragged delta.
            binPanel.gameObject.SetActive(true);
        }

        void OnEndDragDelta()
        {
            binPanel.gameObject.SetActive(false);
        }

        void OnAddDeltaButton(DeltaEditor editor)
        {
            // Opens the picker with the deck's current deltas. The picked delta goes into the slot
            // of the editor whose add button was pressed.
            CollectionPicker.Show(Deck.Deltas, null, (d) => { AddDelta(editor, d); }, null);
        }

        void AddDelta(DeltaEditor deltaEditor, Delta delta)
        {
            // The model is written before the new DeltaUI is attached, so Deck.Stacks already
            // matches what the editor shows.
            Deck.Stacks[deltaEditor.Stack][deltaEditor.Position] = delta;
            deltaEditor.SetDelta(CreateDeltaUI(delta));
        }

        /// <summary>
        /// editorDrop is the slot dropped on and editorDrag is the slot the drag came from. If the
        /// target is filled, the two deltas are swapped in both the model and the editors; if it is
        /// empty, the dragged delta moves there and its old slot becomes null.
        /// </summary>
        void SwitchDelta(DeltaEditor editorDrop, DeltaEditor editorDrag)
 
        {
            Debug.Log("DECK EDITOR VIEW :: SWITCH DELTAS");
            var deltaUIDrop = editorDrop.deltaUI;
            var deltaUIDrag = editorDrag.deltaUI;
            if (deltaUIDrop)
            {

                Deck.Stacks[editorDrag.Stack][editorDrag.Position] = deltaUIDrop.Delta;
                Deck.Stacks[editorDrop.Stack][editorDrop.Position] = deltaUIDrag.Delta;

                editorDrop.SetDelta(deltaUIDrag);
                editorDrag.SetDelta(deltaUIDrop);
            }
            else
            {
                // The source slot is cleared before the target is filled, so the delta ends up in
                // just one slot.
                Deck.Stacks[editorDrag.Stack][editorDrag.Position] = null;
                editorDrag.RemoveDelta(false);
                Deck.Stacks[editorDrop.Stack][editorDrop.Position] = deltaUIDrag.Delta;
                editorDrop.SetDelta(deltaUIDrag);
            }
        }

        /// <summary>
        /// Hides the bin first, since the drop ends the drag. It then finds the editor holding this
        /// exact DeltaUI and clears its slot. A DeltaUI that no editor holds changes nothing.
        /// </summary>
        void OnDeleteDelta(DeltaUI deltaUI)
        {
            binPanel.gameObject.SetActive(false);
            
            var editor = deltaEditors.Find((de) => de.deltaUI == deltaUI);
            if(editor != null)
            {
                Deck.Stacks[editor.Stack][editor.Position] = null;
                editor.RemoveDelta(true);
            }
        }
    }
}
