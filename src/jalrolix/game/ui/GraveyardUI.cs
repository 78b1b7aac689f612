/*
 * Shows the graveyard's card views and lets the player pick one to revive. AddDelta and
 * RemoveDelta keep the list and the counter text in step. Open enlarges the scroll area to this
 * component's full size, fades in the overlay and makes each card selectable. The first card
 * picked stops selection on all cards, closes the view and reports that card's delta id, and Close
 * shrinks the area back to the size Open recorded.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using quarefen.jalrolix.game.rules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class GraveyardUI : MonoBehaviour
    {
        [SerializeField] private CanvasGroup graveyardGroup;
        [SerializeField] private CanvasGroup sliderGroup;
        [SerializeField] private TextMeshProUGUI graveCounter;
        [SerializeField] private Transform deltaParent;
        [SerializeField] private Transform deltaTarget;
        [SerializeField] private Graphic reviveText;

        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Image background;

        /// <summary>
        /// Set by Open and read by Close, so Close expects Open to have run first.
        /// </summary>
        private Vector2 originalSize;
        
        private List<GameDeltaUI> deltas = new List<GameDeltaUI>();
        
        [SerializeField, Range(0,2)] private float openGraveyardDuration= 0.7f;
        
        public Transform DeltaParent => deltaParent;

        public Transform DeltaTarget => deltaTarget;
        public void AddDelta(GameDeltaUI gameDeltaUI)
        {
            this.deltas.Add(gameDeltaUI);
            graveCounter.text = this.deltas.Count.ToString();
            gameDeltaUI.transform.SetParent(deltaParent, true);
            // The newest card becomes the first child under deltaParent.
            gameDeltaUI.transform.SetAsFirstSibling();
        }
        
        public void RemoveDelta(GameDeltaUI delta)
        {
            this.deltas.Remove(delta);
            graveCounter.text = this.deltas.Count.ToString();
        }

        public void Open(Action<int> onDeltaChosen)
        {
            RectTransform parentRect = GetComponent<RectTransform>();
            RectTransform rect = scrollRect.GetComponent<RectTransform>();
            originalSize = rect.sizeDelta;
            rect.DOSizeDelta(parentRect.rect.size, openGraveyardDuration);
            
            sliderGroup.DOFade(1, openGraveyardDuration);
            background.DOFade(.7f, openGraveyardDuration);
            reviveText.DOFade(1, openGraveyardDuration);
            
            foreach (var gameDeltaUI in deltas)
            {
                gameDeltaUI.RotateToTopColor();
            }
            
            graveyardGroup.interactable = true;

            // One handler is shared by all cards. Selection is stopped on every card first; the
            // chosen card is removed from the list and its id reported only once the close
            // animation ends.
            Action<GameDeltaUI> OnChosen = (gameDeltaUI) =>
            {
                foreach (var delta in deltas)
                {
                    delta.StopSelectableFromGraveyard();
                }
                Close(() =>
                {
                    deltas.Remove(gameDeltaUI);
                    if (onDeltaChosen != null)
                    {
                        onDeltaChosen.Invoke(gameDeltaUI.Delta.Id);
                    }
                });
            };
            
            foreach (var delta in deltas)
            {
                delta.StartSelectableFromGraveyard(scrollRect, OnChosen);
            }
            
        }

        public void Close(Action callback)
        {
            RectTransform rect = scrollRect.GetComponent<RectTransform>();
            rect.DOSizeDelta(originalSize, openGraveyardDuration);
            background.DOFade(0, openGraveyardDuration);
            reviveText.DOFade(0, openGraveyardDuration);
            // The callback waits for the slider fade. The scroll position is reset both right away
            // and again when the fade completes.
            sliderGroup.DOFade(0, openGraveyardDuration).OnComplete(() =>
            {
                scrollRect.horizontalNormalizedPosition = 0;
                if(callback != null) callback();
            });
            scrollRect.horizontalNormalizedPosition = 0;
            graveyardGroup.interactable = false;
        }
    }
}
