/*
 * Moves one indicator between a bottom anchor and a top anchor to show whose turn it is, animating
 * only when the side changes.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace quarefen.jalrolix.game.ui
{
    public class TurnIndicator : MonoBehaviour
    {
        [SerializeField] private RectTransform botPos;
        [SerializeField] private RectTransform topPos;

        [SerializeField] private RectTransform indicator;
        /// <summary>
        /// Null until the first call, so the first call always animates.
        /// </summary>
        private bool? isCurrentSideBot = null;
        [SerializeField, Range(0,2)] private float animationDuration = 0.5f;

        
        public void SetTurnIndicator(bool botPlayer, Action callback)
        {
            // Same side as before: the callback runs at once and nothing moves.
            if (isCurrentSideBot == botPlayer && isCurrentSideBot != null)
            {
                Debug.Log("TURN INDICATOR :: NOT MOVING");
                if(callback != null) callback();
                return;
            }
            
            isCurrentSideBot = botPlayer;
            Debug.Log("TURN INDICATOR :: MOVING TO " + (isCurrentSideBot.Value ? "BOT" : "TOP"));
            RectTransform destination = topPos;
            if(isCurrentSideBot.Value) destination = botPos;
            // Otherwise the callback runs when the move completes.
            indicator.DOLocalMove(destination.localPosition, animationDuration).OnComplete(() =>
            {
                if(callback != null) callback();
            });
        }
    }
}
