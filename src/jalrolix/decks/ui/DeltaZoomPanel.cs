/*
 * Shows an enlarged copy of a delta in a fading overlay, with an optional box that explains the
 * bonus on its back. Show copies the delta and rewires the hide and rules buttons on every call.
 * When ActivateBonusExplaination is set, it looks up the bonus text through TextGetterService. It
 * then fades the overlay in. Hiding fades the overlay out and then runs the callback passed to the
 * latest Show.
 */
using DG.Tweening;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.services;
using quarefen.VSS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.decks.ui
{
    public class DeltaZoomPanel : MonoBehaviour
    {
        [SerializeField]
        private DeltaUI zoomedDelta = null;

        [SerializeField]
        private TextMeshProUGUI bonusExplainationText = null;

        [SerializeField]
        private CanvasGroup group = null;

        [SerializeField]
        private Button hideButton = null;
        [SerializeField]
        private Button bonusExplainationButton = null;

        /// <summary>
        /// This flag is read on each Show, and when it is false the explanation box is always
        /// hidden.
        /// </summary>
        public bool ActivateBonusExplaination = false;

        private void Awake()
        {
            // The panel starts invisible and ignores input until Show is called.
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
        }

        public void Show(DeltaUI delta, System.Action callback)
        {
            zoomedDelta.SetDelta(delta.Delta);
            // Listeners are cleared first, so hiding runs only this call's callback and not
            // callbacks from earlier Shows.
            hideButton.onClick.RemoveAllListeners();
            hideButton.onClick.AddListener(() =>
            {
                // Interaction stops at once, but raycast blocking lasts until the fade ends, so
                // clicks made during the fade-out still land on the panel.
                group.interactable = false;
                // Killing running tweens first stops an unfinished fade-in from competing with the
                // fade-out.
                group.DOKill();
                group.DOFade(0f, 0.3f).OnComplete(() =>
                    {
                        group.blocksRaycasts = false;
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                );
            });
            bonusExplainationButton.onClick.RemoveAllListeners();
            bonusExplainationButton.onClick.AddListener(() =>
                        {
                            UtilsManager.Instance.ShowRules();
                        }
            );

            TextGetterService textGetter = Services.Instance.GetService<TextGetterService>();

            // The label's parent is toggled, so the whole explanation box shows or hides, not just
            // the text.
            if (ActivateBonusExplaination)
            {
                bonusExplainationText.transform.parent.gameObject.SetActive(true);
                switch (delta.Delta.Back.Bonus)
                {
                    case Bonus.AnyColor:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_ANY_COLOR);
                        break;
                    case Bonus.AtqAny:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_ATTACK_ANY);
                        break;
                    case Bonus.AtqedByAny:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_ATTACK_BY_ANY);
                        break;
                    case Bonus.AtqPlus:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_ATTACK_PLUS);
                        break;
                    case Bonus.AtqPlusColor:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_ATTACK_PLUS_COLOR);
                        break;
                    case Bonus.Bomb:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_BOMB);
                        break;
                    case Bonus.ChangeColor:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_CHANGE_COLOR);
                        break;
                    case Bonus.Revive:
                        bonusExplainationText.text = textGetter.GetText(CollectionTextKeys.BONUS_REVIVE);
                        break;
                    // Any bonus value without a matching case hides the box.
                    default:
                        bonusExplainationText.transform.parent.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                bonusExplainationText.transform.parent.gameObject.SetActive(false);
            }

            group.DOFade(1f, 0.3f);
            // Interaction turns on immediately rather than when the fade-in finishes.
            group.interactable = true;
            group.blocksRaycasts = true;
        }
    }
}
