/*
 * Tutorial overlay that slides a mentor speech bubble over the screen and animates a demonstration
 * card step by step. Prepare must run first: it caches the canvas group, blinker and back-button
 * service and leaves the overlay transparent and click-through. ShowMentor or ShowFlippedMentor
 * sets the text and callback, and the next or back button closes the overlay only after
 * SetCanCloseMentor. DeltaStep plays the card steps, and each step reports back through its
 * callback.
 */
using DG.Tweening;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.game.ui;
using quarefen.jalrolix.main.ui;
using quarefen.jalrolix.services;
using quarefen.scenesmanagement;
using quarefen.VSS;
using quarefen.VSS.services;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.ui
{
    public class TutoView : SlideView
    {
        [SerializeField] private GameObject mentor;
        [SerializeField] private GameObject flippedMentor;
        [SerializeField] private TextMeshProUGUI tutoText;
        [SerializeField] private TextMeshProUGUI flippedTutoText;
        [SerializeField] private Button nextButton;
        [SerializeField] private GameDeltaUI delta;
        [SerializeField] private List<Image> colorArrows;
        [SerializeField] private List<Image> attackArrows;
        [SerializeField] private commons.models.Deltas deltas;

        private Action onClickCallback;
        /// <summary>
        /// When true, closing goes through Hide with the callback. When false, only the callback
        /// runs and the overlay stays up.
        /// </summary>
        private bool hideAfterClick;
        /// <summary>
        /// Reset to false by each mentor call and set only by SetCanCloseMentor, which also shows
        /// the blinker.
        /// </summary>
        private bool canClose = false;

        private BackButtonService bbs;
        private CanvasGroup canvasGroup;
        private Blinker blinker;

        public override void Prepare(Action callback)
        {
            canvasGroup = GetComponentInChildren<CanvasGroup>();
            blinker = GetComponentInChildren<Blinker>();
            blinker.gameObject.SetActive(false);
            // Starts invisible and not blocking clicks, so the game underneath stays usable until
            // Show.
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            canvasGroup.alpha = 0;
            bbs = Services.Instance.GetService<BackButtonService>();

            // Shows a random card, with id 0, as the demonstration card for the delta steps.
            delta.gameObject.SetActive(true); delta.Init(commons.models.Delta.GenerateRandom(0, deltas), null);
            flippedMentor.SetActive(false);

            base.Prepare(callback);
        }

        public void ShowMentor(string tutoKey, Action callback, bool hideAfterClick = true)
        {
            blinker.gameObject.SetActive(false);
            flippedMentor.SetActive(false);
            mentor.SetActive(true);
            // Each new message locks closing again, so the caller must call SetCanCloseMentor once
            // the player may move on.
            canClose = false;

            TextGetterService tgs = Services.Instance.GetService<TextGetterService>();
            onClickCallback = callback;
            this.hideAfterClick = hideAfterClick;
            tutoText.text = tgs.GetText(tutoKey);
            MapBackButton();
            Show();
        }

        public void ShowFlippedMentor(string tutoKey, Action callback, bool hideAfterClick = true)
        {
            blinker.gameObject.SetActive(false);
            mentor.SetActive(false);
            flippedMentor.SetActive(true);
            canClose = false;

            TextGetterService tgs = Services.Instance.GetService<TextGetterService>();
            onClickCallback = callback;
            this.hideAfterClick = hideAfterClick;
            flippedTutoText.text = tgs.GetText(tutoKey);
            MapBackButton();
            Show();
        }

        public void SetCanCloseMentor()
        {
            blinker.gameObject.SetActive(true);
            canClose = true;
        }

        public override void Show()
        {
            // Input is enabled before sliding in, and the 0.15 s fade runs alongside the slide.
            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;

            base.Show();
            canvasGroup.DOFade(1, 0.15f);
            LinkCloseButton();
        }

        public override void Hide(Action callback)
        {
            // Input is cut immediately, so taps during the slide down and fade out reach what is
            // underneath.
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;
            Hide(SlideHideDirection.Down, callback);
            canvasGroup.DOFade(0, 0.15f);
        }

        public void DeltaStep(TutoStep step, Action callback)
        {
            // Steps not listed here start nothing, and the callback never runs.
            switch (step)
            {
                case TutoStep.ShowDelta:
                    ShowDelta(callback);
                    break;
                case TutoStep.ShowColorArrows:
                    ShowColorArrows(callback);
                    break;
                case TutoStep.ShowAttackArrows:
                    ShowAttackArrows(callback);
                    break;
                case TutoStep.ShowDeltaBack:
                    ShowDeltaBack(callback);
                    break;
                case TutoStep.HideDelta:
                    HideDelta(callback);
                    break;
            }
        }

        #region DeltaAnimationStepShower

        private void ShowDelta(Action callback)
        {
            delta.ShowDelta(callback);
        }

        private void ShowColorArrows(Action callback)
        {
            // Arrows fade in one after another at 0.3 s each, so three arrows take 0.9 s before
            // the callback. An empty list calls back at once.
            Sequence s = DOTween.Sequence();
            foreach (Image colorArrow in colorArrows)
            {
                s.Append(colorArrow.DOFade(1, 0.3f));
            }
            s.AppendCallback(() => { if (callback != null) callback(); });
            s.Play();
        }

        private void ShowAttackArrows(Action callback)
        {
            Sequence s = DOTween.Sequence();
            // Colour arrows fade out first and then attack arrows fade in, all in series, so three
            // of each take 1.8 s.
            foreach (Image colorArrow in colorArrows)
            {
                s.Append(colorArrow.DOFade(0, 0.3f));
            }
            foreach (Image attackArrow in attackArrows)
            {
                s.Append(attackArrow.DOFade(1, 0.3f));
            }
            s.AppendCallback(() => { if (callback != null) callback(); });
            s.Play();
        }

        private void ShowDeltaBack(Action callback)
        {
            Sequence s = DOTween.Sequence();
            foreach (Image attackArrow in attackArrows)
            {
                s.Append(attackArrow.DOFade(0, 0.3f));
            }
            // The callback is handed to AnimateFlip, so it follows the flip rather than the arrow
            // fade.
            s.AppendCallback(() => { delta.AnimateFlip(callback); });
            s.Play();
        }

        public void HideDelta(Action callback)
        {
            delta.HideDelta(callback);
        }

        #endregion

        private void MapBackButton()
        {
            // A back press before closing is allowed maps this handler again, so that press is
            // swallowed and the next one is checked again. Once closing is allowed, nothing maps
            // it again.
            bbs.MapBackButton(() =>
            {
                if (canClose)
                {
                    if (hideAfterClick) Hide(onClickCallback);
                    else if (onClickCallback != null) onClickCallback();
                }
                else
                {
                    MapBackButton();
                }
            });
        }

        private void LinkCloseButton()
        {
            nextButton.onClick.RemoveAllListeners();

            // Clicks before SetCanCloseMentor do nothing. The first accepted click clears the
            // listeners, so a double tap cannot run the callback twice until the next Show links
            // the button again.
            nextButton.onClick.AddListener(() =>
            {
                if (canClose)
                {
                    nextButton.onClick.RemoveAllListeners();
                    bbs.PopLast();
                    if (hideAfterClick) Hide(onClickCallback);
                    else if (onClickCallback != null) onClickCallback();
                }
            });
        }
    }
}
