/*
 * Initiation step where the player picks one of two avatars. Each button writes the chosen avatar
 * into the shared form data and submits the step at once, so there is no separate confirm action.
 * Validation always passes.
 */
using System;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.login.ui;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.initiation.ui {
    public class AvatarStep : InitiationFormStep
    {
        /// <summary>
        /// Looked up by the string keys "femme" and "homme" in Awake's listeners.
        /// </summary>
        [SerializeField] private HubyAvatars availableAvatars;
        [SerializeField] private Button avatarMaleButton;
        [SerializeField] private Button avatarFemaleButton;

        /// <summary>
        /// Listeners are wired here, but they read the data field, so FormStep.Show(data, onSubmit)
        /// must have run before either button is clicked.
        /// </summary>
        private void Awake() {
            avatarFemaleButton.onClick.AddListener(() => {
                OnSelectAvatar(availableAvatars["femme"]);
            });
            avatarMaleButton.onClick.AddListener(() => {
                OnSelectAvatar(availableAvatars["homme"]);
            });
        }

        private void OnSelectAvatar(HubyAvatar hubyAvatar) {
            data.selectedAvatar = hubyAvatar;
            Submit();
        }
        public override bool IsNecessary(InitiationFormData formData) {
            return true;
        }

        /// <summary>
        /// Through Submit, formData is the same object as data, so this copy has no effect there.
        /// It only matters when a caller passes another object.
        /// </summary>
        public override void PopulateAndValidate(InitiationFormData formData, Action<bool> callback) {
            formData.selectedAvatar = data.selectedAvatar;
            if (callback != null) {
                callback(true);
            }
        }
    }
}
