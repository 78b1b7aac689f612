/*
 * Shows a collection as DeltaUI clones and hides those that fail the current filter. Init stores a
 * filter and builds the list; UpdateDisplay destroys the old clones and rebuilds them. Filter
 * merges a partial filter from FiltersPanel, BonusPanel or the picker into the stored one and sets
 * each clone's visibility. Clicks on clones reach listeners through OnSelectDelta.
 */
using System;
using System.Collections.Generic;
using quarefen.VSS.defaults;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using TMPro;

namespace quarefen.jalrolix.decks.ui {
	public class CollectionPanel : MonoBehaviour {
		#region publicVars
		public event Action<DeltaUI> OnSelectDelta;
		#endregion
		#region unity fields
		[Header("UI")]
		[SerializeField] Button bonusButton;
		[SerializeField] BonusPanel bonusPanel;
		[SerializeField] FiltersPanel filtersPanel;
		[SerializeField] Transform deltaParent;
		[SerializeField] DeltaUI deltaUITemplate;
		[SerializeField] TextMeshProUGUI totalCollectionCount;

		#endregion
		#region privateVars
		/// <summary>
		/// Assigned by Init; Filter and UpdateDisplay both dereference it, so Init has to run
		/// before either.
		/// </summary>
		CollectionFilter filter;
		List<DeltaUI> deltaUIs = new List<DeltaUI>();
		#endregion
		#region manager functions
		void Awake() {
			this.bonusButton.onClick.AddListener(() => { this.OpenBonusPanel(); });
			this.filtersPanel.OnUpdateFilters += this.Filter;
			this.bonusPanel.OnChangeBonus += this.Filter;
			this.bonusPanel.gameObject.SetActive(false);
		}

		public void Init(Collection collection,CollectionFilter filter){
			this.filter = filter;
			this.UpdateDisplay(collection);
		}

		public void UpdateDisplay(Collection collection){
			
			// delete everything in the container
			List<GameObject> toDelete = new List<GameObject>();
			// Children are gathered into a list first and destroyed afterwards, instead of being
			// destroyed while the transform is enumerated.
			foreach (Transform child in this.deltaParent.transform) {
				toDelete.Add(child.gameObject);
			}
			toDelete.ForEach(GameObject.Destroy);

			// create all deltaUi and store references to them
			this.deltaUIs = new List<DeltaUI>();
			foreach (Delta delta in collection.Deltas) {
				this.deltaUIs.Add(this.CreateDeltaUI(delta));
			}

			if (this.totalCollectionCount != null) {
				// Shows the size of the whole collection, not the number left visible after
				// filtering.
				this.totalCollectionCount.text = collection.Deltas.Count.ToString();
			}

			// initialize filters
			this.Filter(this.filter);
		}

		DeltaUI CreateDeltaUI(Delta delta){
			DeltaUI clone = GameObject.Instantiate(this.deltaUITemplate, this.deltaParent,false);
			clone.transform.localScale = Vector3.one * 0.8f;
			clone.Delta = delta;
			clone.Draggable = false;
			// Adds the delegate OnSelectDelta holds right now, so only handlers subscribed before
			// the clone is made receive its clicks; CollectionPickerView subscribes in Awake,
			// before Prepare calls Init.
			clone.OnClick += this.OnSelectDelta;
			return clone;
		}

		/// <summary>
		/// For example, a filter from BonusPanel with bomb = true is merged, then every clone whose
		/// Delta fails the merged filter is deactivated.
		/// </summary>
		public void Filter(CollectionFilter filter){
			this.filter.UpdateFilter(filter);

			foreach (DeltaUI delta in this.deltaUIs) {
				delta.gameObject.SetActive(this.filter.Filter(delta.Delta));
			}
		}

		void OpenBonusPanel(){
			this.bonusPanel.Open();
		}

		#endregion
		#region private functions

		#endregion
	}
}
