/*
 * Drop target that raises OnDeleteDelta with the DeltaUI dragged onto it. Drops of objects without
 * a DeltaUI, or drops with no subscriber, do nothing.
 */
using quarefen.jalrolix.commons.ui;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace quarefen.jalrolix.decks.ui {
    public class BinPanel : MonoBehaviour, IDropHandler
    {
        public event Action<DeltaUI> OnDeleteDelta;

        public void OnDrop(PointerEventData eventData)
        {
            var deltaUI = eventData.pointerDrag.GetComponent<DeltaUI>();
            if (deltaUI && OnDeleteDelta != null)
                OnDeleteDelta(deltaUI);
        }
    }
}
