/*
 * Deck picker screen. Prepare fills the deck panel and wires the buttons once; Show stores the
 * submit and cancel callbacks, slides the panel in and maps the back button to Cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.ui;
using quarefen.VSS;
using quarefen.VSS.services;

namespace quarefen.jalrolix.game.ui
{
	public class SelectDeckView : FormView<List<Deck>, Deck> {

		[SerializeField] private DecksPanel decksPanel;
		[SerializeField] private Button deckSelected;
		[SerializeField] private Button cancelButton;

		private SlidePanel slidePanel;
		private Action<Deck> onSubmit;
		private Action onCancel;

		public event Action<string, Action, bool> OnTutoAsked;
		public event Action OnCanCloseMentor;

		public override void Prepare (List<Deck> data)
		{
			slidePanel = GetComponentInChildren<SlidePanel>();

			decksPanel.Init(data);

			// Submitting does nothing until a deck is selected and Show has supplied a callback.
			deckSelected.onClick.AddListener(() => {
				if (onSubmit != null && decksPanel.SelectedDeck != null)
					onSubmit(decksPanel.SelectedDeck);
			});

			cancelButton.onClick.AddListener(() => {
				// Pops the back-button mapping made in Show before cancelling.
				Services.Instance.GetService<BackButtonService>().PopLast();
				Cancel();
			});

			base.Prepare (data);
		}

		public override void Show(Action<Deck> onSubmit, Action onCancel) {
			this.onSubmit = onSubmit;
			this.onCancel = onCancel;

			slidePanel.SlideIn(() =>
			{
				// The tutorial is offered on each slide-in until its callback stores the
				// completion flag.
				if (!PlayerPrefs.HasKey(GameTutoKeys.COMPLETED_DECK_SELECTION_TUTO) || PlayerPrefs.GetInt(GameTutoKeys.COMPLETED_DECK_SELECTION_TUTO) == 0)
				{
					OnTutoAsked(GameTutoKeys.DECK_GAME_SELECTION, () => {
						PlayerPrefs.SetInt(GameTutoKeys.COMPLETED_DECK_SELECTION_TUTO, 1);
						PlayerPrefs.Save();
					}, true);

					OnCanCloseMentor();
				}
			});

			Services.Instance.GetService<BackButtonService> ().MapBackButton (()=> Cancel());
		}

		public void Cancel() {
			slidePanel.SlideOutRight ();
			if(onCancel != null) onCancel();
		}

		public override void Hide() {
			slidePanel.SlideOutLeft();
		}
	}
}
