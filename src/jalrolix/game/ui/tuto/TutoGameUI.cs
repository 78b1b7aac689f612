/*
 * Tutorial overlay that points at the three pairs of facing stacks with arrows, from left to
 * right. ShowBattles also makes each pair glow in turn, while ShowBattlesHints only flashes the
 * arrows. Both build a DOTween sequence and call the callback at its end. Start makes the arrows
 * invisible before either method runs.
 */
using System;
using quarefen.jalrolix.game.ui;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui.tuto
{
    public class TutoGameUI : MonoBehaviour
    {
        [Header("User side")]
        [SerializeField] private StackUI leftStackPlayer;
        [SerializeField] private StackUI middleStackPlayer;
        [SerializeField] private StackUI rightStackPlayer;
        
        [Header("Opponent side")]
        [SerializeField] private StackUI leftStackOpponent;
        [SerializeField] private StackUI middleStackOpponent;
        [SerializeField] private StackUI rightStackOpponent;

        [Header("Tuto arrows")]
        [SerializeField] private Image leftArrow;
        [SerializeField] private Image middleArrow;
        [SerializeField] private Image rightArrow;


        /// <summary>
        /// Holds the sequence from the latest call; each new call replaces the reference.
        /// </summary>
        private Sequence showBattlesSequence;

        private void Start()
        {
            // White at alpha 0, so the DOFade calls below change only the alpha.
            leftArrow.color = new Color(1f, 1f, 1f, 0f);
            middleArrow.color = new Color(1f, 1f, 1f, 0f);
            rightArrow.color = new Color(1f, 1f, 1f, 0f);
        }

        public void ShowBattles(Action callback)
        {
            showBattlesSequence = DOTween.Sequence();    
            
            // Join places each fade at the start of the step just added. For each stack, the glow
            // and fade-in start at 0 and the fade lasts 0.3s. The interval runs to 1.3, where the
            // glow stops and the fade-out runs to 1.6, and the pause runs to 2.1. Three stacks put
            // the callback at about 6.3s.
            showBattlesSequence.AppendCallback(() =>
            {
                leftStackPlayer.PlayerStartTurn();
                leftStackOpponent.PlayerStartTurn();
            });
            showBattlesSequence.Join(leftArrow.DOFade(1, 0.3f));
            showBattlesSequence.AppendInterval(1f);
            showBattlesSequence.AppendCallback(() =>
            {
                leftStackPlayer.PlayerEndTurn();
                leftStackOpponent.PlayerEndTurn();
            });
            showBattlesSequence.Join(leftArrow.DOFade(0, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            
            showBattlesSequence.AppendCallback(() =>
            {
                middleStackPlayer.PlayerStartTurn();
                middleStackOpponent.PlayerStartTurn();
            });
            showBattlesSequence.Join(middleArrow.DOFade(1, 0.3f));
            showBattlesSequence.AppendInterval(1f);
            showBattlesSequence.AppendCallback(() =>
            {
                middleStackPlayer.PlayerEndTurn();
                middleStackOpponent.PlayerEndTurn();
            });
            showBattlesSequence.Join(middleArrow.DOFade(0, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            
            showBattlesSequence.AppendCallback(() =>
            {
                rightStackPlayer.PlayerStartTurn();
                rightStackOpponent.PlayerStartTurn();
            });
            showBattlesSequence.Join(rightArrow.DOFade(1, 0.3f));
            showBattlesSequence.AppendInterval(1f);
            showBattlesSequence.AppendCallback(() =>
            {
                rightStackPlayer.PlayerEndTurn();
                rightStackOpponent.PlayerEndTurn();
            });
            showBattlesSequence.Join(rightArrow.DOFade(0, 0.3f));
            showBattlesSequence.AppendInterval(.5f);

            // Appended last, so it runs after the right pair's pause.
            showBattlesSequence.AppendCallback(() =>
            {
                if (callback != null) callback();
            });

            showBattlesSequence.Play();
        }

        public void ShowBattlesHints(Action callback)
        {
            showBattlesSequence = DOTween.Sequence();    
            
            // Here the fades are joined to intervals: each arrow fades in at the start of one
            // half-second interval and fades out at the start of the next. Left changes at 0 and
            // 0.5, middle at 1.0 and 1.5, and right at 2.0 and 2.5. Seven intervals put the
            // callback at 3.5s.
            showBattlesSequence.AppendInterval(.5f);
            showBattlesSequence.Join(leftArrow.DOFade(1, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            showBattlesSequence.Join(leftArrow.DOFade(0, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            
            showBattlesSequence.Join(middleArrow.DOFade(1, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            showBattlesSequence.Join(middleArrow.DOFade(0, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            
            showBattlesSequence.Join(rightArrow.DOFade(1, 0.3f));
            showBattlesSequence.AppendInterval(.5f);
            showBattlesSequence.Join(rightArrow.DOFade(0, 0.3f));
            showBattlesSequence.AppendInterval(.5f);

            showBattlesSequence.AppendCallback(() =>
            {
                if (callback != null) callback();
            });

            showBattlesSequence.Play();
        }
    }
}
