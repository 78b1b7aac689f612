/*
 * Visual state of one card stack: glows that start and stop with the player's turn, five bonus
 * indicators, a card counter with a mask and an empty-state sprite, and color feedback passed to
 * every glow. Callers push state in, and only CardCount is kept, as the last value given to
 * UpdateCardCount.
 */
using System;
using System.Collections.Generic;
using quarefen.jalrolix.commons.models;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class StackUI : MonoBehaviour
    {
        [Header("Glow"), SerializeField] private List<CardGlow> cardGlows;
        
        [Header("Bonuses"), SerializeField] private BonusStackUI atqAny;
        [SerializeField] private BonusStackUI atqedByAny;
        [SerializeField] private BonusStackUI atqPlus;
        [SerializeField] private BonusStackUI atqPlusColor;
        [SerializeField] private BonusStackUI revive;
        
        [Header("Counter"), SerializeField] private Image cardCounterImage;
        [SerializeField] private TextMeshProUGUI cardCounter;
        [SerializeField] private Sprite cardCounterOff;
        public int CardCount { get; private set; }

        [Header("Mask")] public GameObject mask;
        public void PlayerStartTurn()
        {
            foreach (var cardGlow in cardGlows) cardGlow.StartGlow();
        }

        public void PlayerEndTurn()
        {
            foreach (var cardGlow in cardGlows) cardGlow.StopGlow();
        }

        public void UpdateCardCount(int count)
        {
            CardCount = count;
            cardCounter.text = count.ToString();
            // These changes go one way. A count of 1 hides the mask and 0 swaps in the off sprite,
            // and no other count restores either one. Example: 3 then 1 hides the mask, and a
            // later 2 leaves it hidden.
            if (count == 1)
            {
                mask.gameObject.SetActive(false);
            }
            if (count == 0)
            {
                cardCounterImage.sprite = cardCounterOff;
            }
        }
        
        /// <summary>
        /// Values not listed fall to default and change nothing.
        /// </summary>
        public void EnableBonus(Bonus bonus)
        {
            switch (bonus)
            {
                case Bonus.AtqAny:
                    atqAny.Enable();
                    break;
                case Bonus.AtqedByAny:
                    atqedByAny.Enable();
                    break;
                case Bonus.AtqPlus:
                    atqPlus.Enable();
                    break;
                case Bonus.AtqPlusColor:
                    atqPlusColor.Enable();
                    break;
                case Bonus.Revive:
                    revive.Enable();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns off all five indicators, whichever ones were enabled.
        /// </summary>
        public void DisableBonuses()
        {
            atqAny.Disable();    
            atqedByAny.Disable();
            atqPlus.Disable();
            atqPlusColor.Disable();
            revive.Disable();
        }

        public void ColorResolution(DeltaColor deltaColor, Action callback)
        {
            // Only the last glow gets the caller's callback and the others get a no-op, so the
            // callback runs at most once. With three glows, indices 0 and 1 get the no-op and
            // index 2 gets the callback. With no glows the callback never runs.
            for (int i = 0; i < cardGlows.Count; i++)
            {
                if (i == cardGlows.Count - 1)
                {
                    cardGlows[i].ColorIndication(deltaColor, callback);    
                }else
                {
                    cardGlows[i].ColorIndication(deltaColor, () => { });    
                }
                
            }
        }

        public void ChangeColor(DeltaColor currentColor)
        {
            foreach (var cardGlow in cardGlows) cardGlow.ChangeColor(currentColor);
        }


        public void HideMask()
        {
            this.mask.SetActive(false);
        }

        public void ShowMask()
        {
            this.mask.SetActive(true);
        }
    }
}
