/*
 * Turns nine bonus toggles into filter changes for the collection list. Awake ties each toggle to
 * UpdateFilter with its own Bonus value, and UpdateFilter raises OnChangeBonus with a new
 * CollectionFilter in which only that bonus's field is set. CollectionPanel listens to this event
 * and merges each change into the filter it keeps. Open and Close show and hide the panel and push
 * or pop a back button mapping.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.VSS.services;
using quarefen.VSS;
using quarefen.VSS.defaults;

namespace quarefen.jalrolix.decks.ui {
	public class BonusPanel : MonoBehaviour {
		#region publicVars
		/// <summary>
		/// Each event carries a filter with one bonus field set from the toggle's state and all
		/// other fields left at their defaults; CollectionPanel.Filter passes it to its stored
		/// filter's UpdateFilter.
		/// </summary>
		public event Action<CollectionFilter> OnChangeBonus;
		#endregion
		#region unity fields
		[SerializeField] Toggle noneToggle;
		[SerializeField] Toggle atqPlusToggle;
		[SerializeField] Toggle atqPlusColorToggle;
		[SerializeField] Toggle changeColorToggle;
		[SerializeField] Toggle atqSupportToggle;
		[SerializeField] Toggle atqAnyToggle;
		[SerializeField] Toggle anyColorToggle;
		[SerializeField] Toggle reviveToggle;
		[SerializeField] Toggle bombToggle;
		[SerializeField] Button closeButton;
		#endregion
		#region privateVars
		
		#endregion
		#region manager functions
		private void Awake() {
			// Each listener passes the toggle's new state, so turning a toggle off raises the
			// event too, with the field set to false.
			this.noneToggle.onValueChanged.AddListener((bool isOn) => {this.UpdateFilter(Bonus.None, isOn);});
			this.atqPlusToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.AtqPlus, isOn); });
			this.atqPlusColorToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.AtqPlusColor, isOn); });
			this.changeColorToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.ChangeColor, isOn); });
			// This toggle uses Bonus.AtqedByAny and writes the atqSupport field of the filter.
			this.atqSupportToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.AtqedByAny, isOn); });
			this.atqAnyToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.AtqAny, isOn); });
			this.anyColorToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.AnyColor, isOn); });
			this.reviveToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.Revive, isOn); });
			this.bombToggle.onValueChanged.AddListener((bool isOn) => { this.UpdateFilter(Bonus.Bomb, isOn); });
			this.closeButton.onClick.AddListener(() => { this.Close(); });
		}

		public void Open() {
			// The mapped back action only deactivates the panel; Close is the path that also pops
			// the mapping.
			Services.Instance.GetService<BackButtonService>().MapBackButton(() => {this.gameObject.SetActive(false);});
			this.gameObject.SetActive(true);
		}

		public void Close() {
			Services.Instance.GetService<BackButtonService>().PopLast();
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// For example, switching bombToggle on raises a filter with bomb = true, and switching it
		/// off raises one with bomb = false.
		/// </summary>
		void UpdateFilter(Bonus bonus, bool isOn){
			switch (bonus) {
			case Bonus.None:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){noBonus = isOn});
				break;

			case Bonus.AtqPlus:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){atqPlus = isOn});
				break;

			case Bonus.AtqPlusColor:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){atqPlusColor = isOn});
				break;

				case Bonus.ChangeColor:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){changeColor = isOn});
				break;

			case Bonus.AtqedByAny:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){atqSupport = isOn});
				break;

			case Bonus.AtqAny:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){atqAny = isOn});
				break;

			case Bonus.AnyColor:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){anyColor = isOn});
				break;

			case Bonus.Revive:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){revive = isOn});
				break;

			case Bonus.Bomb:
				this.OnChangeBonus?.Invoke(new CollectionFilter(){bomb = isOn});
				break;

			// A Bonus value with no case here raises no event.
			default:
				break;
			}
		}

		#endregion
		#region private functions
		#endregion
	}
}
