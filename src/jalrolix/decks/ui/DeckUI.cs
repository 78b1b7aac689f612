/*
 * A clickable deck tile. Init stores the deck, writes its name and shows the front sprite of the
 * top delta of each of the deck's three stacks. SetSelected toggles a highlight object. A pointer
 * click raises OnClick with the stored deck so a listener can track which deck is selected.
 */
using System;
using quarefen.jalrolix.commons.models;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace quarefen.jalrolix.decks.ui
{
    /// <summary>
    /// Deriving from Graphic makes the tile itself a raycast target, which lets it receive the
    /// pointer clicks it handles.
    /// </summary>
    public class DeckUI : Graphic, IPointerClickHandler
    {
        [SerializeField]
        private TextMeshProUGUI deckName = null;

        [SerializeField]
        private Image firstStackDelta = null;
        [SerializeField]
        private Image secondStackDelta = null;
        [SerializeField]
        private Image thirdStackDelta = null;

        private Deck deck;

        [SerializeField]
        private GameObject selectedImage = null;

        public event Action<Deck> OnClick = null;

        public void Init(Deck deck)
        {
            this.deck = deck;
            deckName.text = deck.name;
            if (deck.LeftStackTopDelta != null)
            {
                firstStackDelta.sprite = deck.LeftStackTopDelta.Front.Sprite;
            }
            else
            {
                // An empty stack disables its image. Init never re-enables it, so if the tile is
                // reinitialised the image stays hidden for that stack.
                firstStackDelta.enabled = false;
            }
            if (deck.MiddleStackTopDelta != null)
            {
                secondStackDelta.sprite = deck.MiddleStackTopDelta.Front.Sprite;
            }
            else
            {
                secondStackDelta.enabled = false;
            }
            if (deck.RightStackTopDelta != null)
            {
                thirdStackDelta.sprite = deck.RightStackTopDelta.Front.Sprite;
            }
            else
            {
                thirdStackDelta.enabled = false;
            }
        }

        public void SetSelected(bool selected)
        {
            selectedImage.SetActive(selected);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // With no subscriber the click is ignored.
            if (OnClick != null)
            {
                OnClick(deck);
            }
        }
    }
}
