/*
 * Initiation step where the player picks one of three clans. Like AvatarStep, a button click
 * stores the choice in the shared form data and submits straight away. Validation always passes,
 * so the step's onSubmit callback fires on the first click.
 */
using System;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.login.ui;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.initiation.ui
{
    public class ClanStep : InitiationFormStep
    {
        [SerializeField] private Button blueCanButton;
        [SerializeField] private Button redClanButton;
        [SerializeField] private Button yellowClanButton;

        /// <summary>
        /// Each listener writes into data, which is null until FormStep.Show(data, onSubmit) has
        /// been called.
        /// </summary>
        private void Awake() {
            blueCanButton.onClick.AddListener(() => {
                OnClanChoice(HubyClan.blue);
            });
            redClanButton.onClick.AddListener(() => {
                OnClanChoice(HubyClan.red);
            });
            yellowClanButton.onClick.AddListener(() => {
                OnClanChoice(HubyClan.yellow);
            });
        }

        private void OnClanChoice(HubyClan clan) {
            data.selectedClan = clan;
            Submit();
        }

        public override bool IsNecessary(InitiationFormData formData) {
            return true;
        }

        /// <summary>
        /// Always reports valid, so Submit forwards data to OnSubmit on every click.
        /// </summary>
        public override void PopulateAndValidate(InitiationFormData formData, Action<bool> callback) {
            formData.selectedClan = data.selectedClan;
            if (callback != null) {
                callback(true);
            }
        }
    }
}
