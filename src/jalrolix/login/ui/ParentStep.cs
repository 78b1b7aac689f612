/*
 * Registration step for parental consent, reached only when the entered birthdate makes the user
 * younger than the minimum age. The step needs the agreement toggle to be on and a parent email
 * that matches the pattern. It reports the result synchronously and stores the email whether or
 * not it matched.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.login.ui {

    public class ParentStep : RegistrationFormStep {
        [SerializeField] private Toggle agreement;
        [SerializeField] private TMP_InputField parentMail;

        // error and color blocs
        [Header("NormalColorBlock")]
        [SerializeField] private ColorBlock normalColorBlock;

        [Header("ErrorColorBlock")]
        [SerializeField] private ColorBlock errorColorBlock;
        [SerializeField] private TextMeshProUGUI toggleError;
        [SerializeField] private TextMeshProUGUI parentEmailError;

        /// <summary>
        /// RegisterView checks this after the earlier steps have populated formData, so it reads
        /// the birthdate those steps stored.
        /// </summary>
        public override bool IsNecessary(RegisterFormData formData) {
            return formData.NeedParentalAuth;
        }

        public override void PopulateAndValidate(RegisterFormData formData, Action<bool> callback) {
            bool valid = true;
            agreement.colors = normalColorBlock;
            parentMail.colors = normalColorBlock;
            toggleError.gameObject.SetActive(false);
            parentEmailError.gameObject.SetActive(false);

            // The toggle and email checks are independent, so both errors can appear together.
            if (!agreement.isOn) {
                valid = false;

                agreement.colors = errorColorBlock;
                toggleError.gameObject.SetActive(true);
                toggleError.text = "Veuillez cocher la case pour autoriser votre enfant à jouer.";
            }

            formData.parentalAuth = true;
            // Accepts a quoted local part or a dotted one, followed by a bracketed IPv4 literal or
            // dotted domain labels. No RegexOptions are given, so the match is case-sensitive as
            // written.
            if (!Regex.IsMatch(parentMail.text, "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$")) {
                valid = false;

                parentMail.colors = errorColorBlock;
                parentEmailError.gameObject.SetActive(true);
                parentEmailError.text = "Veuillez rentrer une adresse mail valide.";
            }
            formData.parentalMail = parentMail.text;

            if (callback != null) {
                callback(valid);
            }
        }
    }
}
