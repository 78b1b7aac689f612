/*
 * One deck slot, identified by Stack and Position, holding at most one DeltaUI and accepting
 * dropped cards. Dropping a different card raises OnSwitchDelta with this slot and the slot the
 * drag started from, and the listener carries out the swap with SetDelta and RemoveDelta. During a
 * drag, hovering for 0.2 s moves the held card toward the source slot as a preview, and leaving
 * moves it back. The add button is shown only while the slot is empty and raises OnAddDelta.
 */
using System.Collections;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using quarefen.tools;
using DG.Tweening;

namespace quarefen.jalrolix.decks.ui {
	/// <summary>
	/// Deriving from Graphic makes the slot a raycast target, so it gets pointer and drop events
	/// even with no card inside.
	/// </summary>
	public class DeltaEditor : Graphic, IDropHandler, IPointerEnterHandler, IPointerExitHandler {
		#region publicVars
		public int Stack{ get { return this.stack; } }
		public int Position{ get { return this.position; } }
		public DeltaUI deltaUI{ get; private set; }
		public event Action<DeltaEditor,DeltaEditor> OnSwitchDelta;
		public event Action<DeltaEditor> OnAddDelta;
		#endregion
		#region unity fields
		[SerializeField] int stack;
		[SerializeField] int position;
		[SerializeField] Button addButton;
		[SerializeField] Transform deltaParent;
		#endregion
		#region privateVars

		#endregion
		#region actions

		#endregion
		#region manager functions
		protected override void Awake() {
			base.Awake();
			this.addButton.onClick.AddListener(() => {
				if (this.OnAddDelta != null) {
					this.OnAddDelta(this);
				}
			});
		}

		public void OnDrop(PointerEventData eventData) {
			Debug.Log("DeltaDropped");
			// Stops anything this slot has pending before handling the drop.
			this.StopAllCoroutines();

			if (this.deltaUI) {
				// Re-enables the held card, whose interactions a hover preview may have disabled.
				this.deltaUI.EnableInteractions();
			}
			
			DeltaUI droppedUi = eventData.pointerDrag.GetComponent<DeltaUI>();
			if (droppedUi) {
				if (droppedUi != this.deltaUI) {
					// The source slot comes from the dragged card's InitialParent;
					// GetComponentInParent gives null when that parent is not under a DeltaEditor.
					DeltaEditor droppedEditor = droppedUi.InitialParent.GetComponentInParent<DeltaEditor>();

					if (this.OnSwitchDelta != null) {
						this.OnSwitchDelta(this, droppedEditor);
					}
				}
			}
		}

		public void OnPointerEnter(PointerEventData eventData) {
			if (!eventData.dragging) {
				return;
			}

			Debug.Log("POINTER ENTER");

			// After 0.2 s the held card loses its interactions and moves, over 0.2 s, to the slot
			// the dragged card came from.
			this.DelayInvoke(() => {
				DeltaUI dragging = eventData.pointerDrag.GetComponent<DeltaUI>();
				if (dragging && dragging != this.deltaUI) {
					if (this.deltaUI) {
						this.deltaUI.DisableInteraction();
						DeltaEditor droppedEditor = dragging.InitialParent.GetComponentInParent<DeltaEditor>();
						this.deltaUI.transform.DOMove(droppedEditor.deltaParent.position, 0.2f);
					}
				}
			}, 0.2f);

		}

		public void OnPointerExit(PointerEventData eventData) {
			this.StopAllCoroutines();

			if (!eventData.dragging) {
				return;
			}

			DeltaUI droppedUi = eventData.pointerDrag.GetComponent<DeltaUI>();
			Debug.Log("POINTER EXIT");
			// Only a different card passing over a filled slot triggers the return move; the held
			// card gets its interactions back once the tween finishes.
			if (droppedUi && droppedUi != this.deltaUI && this.deltaUI) {
				this.deltaUI.transform.DOMove(this.deltaParent.position, 0.2f).OnComplete(() => {
					this.deltaUI.EnableInteractions();
				});
			}
		}

		public void RemoveDelta(bool destroy = true) {
			// With destroy false the card is only detached, so it can be handed to another slot's
			// SetDelta; with destroy true a card must be present.
			if (destroy) {
				GameObject.Destroy(this.deltaUI.gameObject);
			}
			this.deltaUI = null;
			this.addButton.gameObject.SetActive(true);
		}

		public void SetDelta(DeltaUI newDelta) {
			// Kills tweens still running on the card, such as a preview DOMove, so they can't pull
			// it away after it is reparented.
			newDelta.transform.DOKill();
			this.deltaUI = newDelta;
			this.deltaUI.ResetOnEndDrag = false;
			this.deltaUI.transform.SetParent(this.deltaParent,false);
			this.deltaUI.transform.localPosition = Vector3.zero;
			this.addButton.gameObject.SetActive(false);
		}
		#endregion
		#region private functions

		#endregion
	}
}
