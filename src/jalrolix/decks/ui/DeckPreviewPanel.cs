/*
 * Copies a deck's three stacks of deltas into three serialized lists of DeltaUI slots: left into
 * the first list, middle into the second and right into the third.
 */
using System.Collections.Generic;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using UnityEngine;

namespace quarefen.jalrolix.decks.ui
{
    public class DeckPreviewPanel : MonoBehaviour
    {
        [SerializeField]
        private List<DeltaUI> firstStack = null;

        [SerializeField]
        private List<DeltaUI> secondStack = null;

        [SerializeField]
        private List<DeltaUI> thirdStack = null;

        /// <summary>
        /// Each loop runs to its stack's own length, so each list needs at least that many slots.
        /// Slots past the deck's length are not touched.
        /// </summary>
        public void PreviewDeck(Deck deck)
        {
            for (int i = 0; i < deck.leftStack.Length; i++)
            {
                firstStack[i].Delta = deck.leftStack[i];
            }

            for (int i = 0; i < deck.middleStack.Length; i++)
            {
                secondStack[i].Delta = deck.middleStack[i];
            }

            for (int i = 0; i < deck.rightStack.Length; i++)
            {
                thirdStack[i].Delta = deck.rightStack[i];
            }
        }
    }
}
