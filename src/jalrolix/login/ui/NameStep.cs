/*
 * Registration step for first name, last name and address. Each validation pass clears the earlier
 * error styling, trims the two name fields, checks them against a pattern of Latin and accented
 * letters plus space, comma, period, apostrophe and hyphen, and marks each failing field. All
 * three values are copied into the form data whether or not they passed. The result is reported
 * synchronously.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.login.ui {
    public class NameStep : RegistrationFormStep {
        [SerializeField] private TMP_InputField firstNameField;
        [SerializeField] private TMP_InputField lastNameField;
        [SerializeField] private TMP_InputField addressField;


        // Error colors/display
        [Header("NormalColorBlock")]
        [SerializeField] private ColorBlock normalColorBlock;

        [Header("ErrorColorBlock")]
        [SerializeField] private ColorBlock errorColorBlock;
        [SerializeField] private TextMeshProUGUI firstNameError;
        [SerializeField] private TextMeshProUGUI lastNameError;
        [SerializeField] private TextMeshProUGUI AdressError;

        public override bool IsNecessary(RegisterFormData formData) {
            return true;
        }

        /// <summary>
        /// Both name checks always run, so both error labels can appear in one pass.
        /// </summary>
        public override void PopulateAndValidate(RegisterFormData formData, Action<bool> callback) {
            bool valid = true;
            // The colours and error labels are reset first, so a field fixed since the last
            // attempt loses its error state.
            firstNameField.colors = normalColorBlock;
            lastNameField.colors = normalColorBlock;
            addressField.colors = normalColorBlock;

            firstNameError.gameObject.SetActive(false);
            lastNameError.gameObject.SetActive(false);
            AdressError.gameObject.SetActive(false);

            // Trimming writes back into the field. For example, "  Anne " becomes "Anne" both on
            // screen and in formData.firstname.
            firstNameField.text = firstNameField.text.Trim();
            // The empty check covers text that was only whitespace before trimming.
            if (firstNameField.text == string.Empty || !Regex.IsMatch(firstNameField.text,
                "^[a-zA-ZàáâäãåąčćęèéêëėįìíîïłńòóôöõøùúûüųūÿýżźñçčšžÀÁÂÄÃÅĄĆČĖĘÈÉÊËÌÍÎÏĮŁŃÒÓÔÖÕØÙÚÛÜŲŪŸÝŻŹÑßÇŒÆČŠŽ∂ð ,.'-]+$")) {
                valid = false;
                firstNameField.colors = errorColorBlock;
                firstNameError.text = "Le prénom que vous avez rentré semble invalide.";
                firstNameError.gameObject.SetActive(true);
            }

            lastNameField.text = lastNameField.text.Trim();
            if (lastNameField.text == string.Empty || !Regex.IsMatch(lastNameField.text,
                "^[a-zA-ZàáâäãåąčćęèéêëėįìíîïłńòóôöõøùúûüųūÿýżźñçčšžÀÁÂÄÃÅĄĆČĖĘÈÉÊËÌÍÎÏĮŁŃÒÓÔÖÕØÙÚÛÜŲŪŸÝŻŹÑßÇŒÆČŠŽ∂ð ,.'-]+$")) {
                valid = false;
                lastNameField.colors = errorColorBlock;
                lastNameError.text = "Le nom que vous avez rentré semble invalide.";
                lastNameError.gameObject.SetActive(true);
            }


            // The address is stored untrimmed and without any check.
            formData.address = addressField.text;
            formData.firstname = firstNameField.text;
            formData.lastname = lastNameField.text;

            if (callback != null) {
                callback(valid);
            }
        }
    }
}
