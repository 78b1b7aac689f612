/*
 * A slide-in view for picking one Delta from the player's collection. Prepare fills the collection
 * panel with a new empty filter and calls viewReady at once. The four-argument Show maps the back
 * button and disables the given deltas before storing the callbacks and sliding in. A pick pops
 * the back mapping, hides and hands the Delta to onChooseDelta; Back or the back button hides with
 * onCancel instead.
 */
using System;
using System.Collections.Generic;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using TMPro;

namespace quarefen.jalrolix.decks.ui {
	public class CollectionPickerView : AsyncFormView<Collection, Delta> {
		#region publicVars
		#endregion
		#region unity fields
		[SerializeField]
		Button backButton;
		[SerializeField]
		Deltas deltas;
		[SerializeField] CollectionPanel collectionPanel;

		#endregion
		#region privateVars
		Action<Delta> onChooseDelta;
		Action onCancel;
		/// <summary>
		/// Found among the children in Awake; Show and Hide use it to slide the view.
		/// </summary>
		SlidePanel slidePanel;

		#endregion
		#region actions

		#endregion
		#region manager functions
		private void Awake() {
			this.backButton.onClick.AddListener(()=>{this.Back();});
			this.collectionPanel.OnSelectDelta += this.OnSelectDelta;
			this.slidePanel = this.GetComponentInChildren<SlidePanel>();
		}

		public override void Prepare(Collection data, Action viewReady){
			this.collectionPanel.Init(data,new CollectionFilter());
			if (viewReady != null) {
				viewReady();
			}
		}

		public override void Show(Action shownCallback, Action<Delta> onSubmit, Action onCancel){
			this.onChooseDelta = onSubmit;
			this.onCancel = onCancel;
			this.slidePanel.SlideIn(shownCallback);
		}

		public void Show(List<Delta> unavailableDeltas, Action shownCallback, Action<Delta> onSubmit, Action onCancel){
			// The lambda reads this.onCancel when the back button is pressed, by which time the
			// Show call below has stored it.
			Services.Instance.GetService<BackButtonService>().MapBackButton(() => {this.Hide(this.onCancel);});
			// A filter carrying only disabledDeltas is merged into the panel's filter before the
			// view slides in.
			this.collectionPanel.Filter(new CollectionFilter() { disabledDeltas = unavailableDeltas });
			this.Show(shownCallback, onSubmit, onCancel);
		}

		public override void Hide(Action hiddenCallback){
			this.slidePanel.SlideOut(SlideHideDirection.Right, hiddenCallback);
		}
		
		void Back(){
			// Pops the mapping pushed by the four-argument Show, then hides and fires onCancel
			// once hidden.
			Services.Instance.GetService<BackButtonService>().PopLast();
			this.Hide(this.onCancel);
		}
		#endregion
		#region private functions
		void OnSelectDelta(DeltaUI delta){
			// Pops the back mapping pushed on open, then hides without a callback, so onCancel is
			// not fired on a pick.
			Services.Instance.GetService<BackButtonService>().PopLast();
			this.Hide(null);
			this.onChooseDelta?.Invoke(delta.Delta);
		}
		#endregion
	}
}
