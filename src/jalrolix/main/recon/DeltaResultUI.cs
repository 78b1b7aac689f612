/*
 * Shows the outcome of a scan: the delta plus either the lux gained, the completed quest count and
 * the new trophy count, or a single explanation message. Both Show overloads map the back button
 * and the rescan button to the same action. That action hides the panel and raises
 * OnOtherScanAsked so the owner can restart scanning.
 */
using System;
using System.Collections.Generic;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.VSS;
using quarefen.VSS.services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.recon
{
    public class DeltaResultUI : MonoBehaviour
    {
        [SerializeField] private DeltaUI deltaUI;
        [SerializeField] private Button rescanButton;

        [Header("Case new card")] [SerializeField]
        private GameObject newCardParent;

        [SerializeField] private TextMeshProUGUI luxCount;

        [SerializeField] private GameObject questCompletionParent;
        [SerializeField] private TextMeshProUGUI completedQuestsCount;

        [Header("Case not new card")] [SerializeField]
        private TextMeshProUGUI explainationText;

        [Header("Trophy")] [SerializeField]
        private GameObject trophyParent;

        [SerializeField] private HubyTrophies availableTrophies;
        [SerializeField] private Image trophyImage;
        [SerializeField] private TextMeshProUGUI trophyDescription;

        public event Action OnOtherScanAsked;

        public void Show(Delta delta, int lux, bool hasQuests, List<string> completed, List<Trophy> trophies)
        {
            // The trophy block starts hidden and only turns on when a non-empty trophy list is
            // passed, so a null or empty list shows nothing.
            trophyParent.SetActive(false);

            // The back button simulates a rescan tap, so it follows whatever handler is attached
            // below.
            Services.Instance.GetService<BackButtonService>().MapBackButton(() => { rescanButton.onClick.Invoke(); });

            deltaUI.SetDelta(delta);
            explainationText.gameObject.SetActive(false);
            newCardParent.SetActive(true);

            // For example, a lux of 15 is shown as "+ 15".
            luxCount.text = "+ " + lux;

            if (hasQuests)
            {
                questCompletionParent.SetActive(true);
                completedQuestsCount.text = completed.Count.ToString();
            }
            else
            {
                questCompletionParent.SetActive(false);
            }

            if (trophies != null)
            {
                if (trophies.Count > 0)
                {
                    // One trophy gives the singular label, while 3 give "3 NOUVEAUX TROPHÉES".
                    trophyDescription.text = trophies.Count == 1
                        ? "1 NOUVEAU TROPHÉE"
                        : trophies.Count + " NOUVEAUX TROPHÉES";
                    trophyParent.SetActive(true);
                }
            }

            // Old listeners are cleared first so that repeated Show calls do not stack handlers
            // and raise OnOtherScanAsked more than once per tap.
            rescanButton.onClick.RemoveAllListeners();
            rescanButton.onClick.AddListener(delegate
            {
                Hide();
                if (OnOtherScanAsked != null) OnOtherScanAsked();
            });

            gameObject.SetActive(true);
        }

        public void Show(Delta delta, string message)
        {
            trophyParent.SetActive(false);

            Services.Instance.GetService<BackButtonService>().MapBackButton(() => { rescanButton.onClick.Invoke(); });

            deltaUI.SetDelta(delta);
            // The message variant hides the lux, quest and trophy block and shows only the text.
            newCardParent.SetActive(false);
            explainationText.gameObject.SetActive(true);
            explainationText.text = message;

            rescanButton.onClick.RemoveAllListeners();
            rescanButton.onClick.AddListener(delegate
            {
                Hide();
                if (OnOtherScanAsked != null) OnOtherScanAsked();
            });

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
