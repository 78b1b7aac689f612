/*
 * First registration step: login, password, confirmation, email and birthdate. Validation is
 * asynchronous. After a local login format check, SubscriptionService is asked whether the login
 * is taken, then the password, confirmation and email are checked, and then whether the email is
 * taken. The birthdate is checked last. One captured valid flag collects every failure, and
 * onValidate fires only after both service replies have arrived.
 */
using System;
using System.Text.RegularExpressions;
using quarefen.jalrolix.services;
using quarefen.VSS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.login.ui {
    public class RegisterFirstStep : RegistrationFormStep {
        [SerializeField] private TMP_InputField loginField;

        [SerializeField] private TMP_InputField passwordField;
        [SerializeField] private TMP_InputField confirmPasswordField;

        [SerializeField] private TMP_InputField mailField;

        /// <summary>
        /// Day, month and year come from three separate text fields and are combined in
        /// PopulateAndValidate.
        /// </summary>
        [SerializeField] private TMP_InputField birthday;
        [SerializeField] private TMP_InputField birthMonth;
        [SerializeField] private TMP_InputField birthYear;

        // Error colors/display
        [Header("NormalColorBlock")]
        [SerializeField] private ColorBlock normalColorBlock;

        [Header("ErrorColorBlock")]
        [SerializeField] private ColorBlock errorColorBlock;
        [SerializeField] private TextMeshProUGUI loginError;
        [SerializeField] private TextMeshProUGUI passwordError;
        [SerializeField] private TextMeshProUGUI confirmPasswordError;
        [SerializeField] private TextMeshProUGUI emailError;
        [SerializeField] private TextMeshProUGUI birthdayError;

        public override bool IsNecessary(RegisterFormData formData) {
            return true;
        }

        public override void PopulateAndValidate(RegisterFormData formData, Action<bool> onValidate) {
            SubscriptionService subscriptionService = Services.Instance.GetService<SubscriptionService>();
            // Captured by both nested callbacks. Any check in either callback can clear it before
            // onValidate reads it.
            bool valid = true;
            // All field colours and error labels are reset before any check, so only the problems
            // found in this pass are shown.
            loginField.colors = normalColorBlock;

            passwordField.colors = normalColorBlock;
            confirmPasswordField.colors = normalColorBlock;

            mailField.colors = normalColorBlock;

            birthYear.colors = normalColorBlock;
            birthMonth.colors = normalColorBlock;
            birthday.colors = normalColorBlock;

            loginError.gameObject.SetActive(false);
            passwordError.gameObject.SetActive(false);
            confirmPasswordError.gameObject.SetActive(false);
            emailError.gameObject.SetActive(false);
            birthdayError.gameObject.SetActive(false);

            // Allows 4 to 20 letters, digits, underscores or hyphens; "abc" fails for length. The
            // availability query below runs even when this check fails.
            if (!Regex.IsMatch(loginField.text, "^([a-zA-Z0-9_\\-]{4,20})$")) {
                loginField.colors = errorColorBlock;
                loginError.text = "Le pseudo doit contenir au moins 4 caractères.";
                loginError.gameObject.SetActive(true);
                valid = false;
            }

            // The later checks run inside this callback, so nothing after this point happens until
            // the service replies.
            subscriptionService.IsLoginUsed(loginField.text, loginAlreadyUsed => {
                if (loginAlreadyUsed) {
                    loginField.colors = errorColorBlock;
                    loginError.text = "Ce pseudo est déjà utilisé.";
                    loginError.gameObject.SetActive(true);
                    valid = false;
                }

                // Limits the password to 8 to 30 characters from the listed class.
                if (!Regex.IsMatch(passwordField.text, "^([1-zA-Z0-1!_\\-?&@+=$£µ%!²¤€]{8,30})$")) {
                    passwordField.colors = errorColorBlock;
                    passwordError.text = "Le mot de passe doit contenir entre 8 et 30 caractères, au moins une minuscule et un chiffre.";
                    passwordError.gameObject.SetActive(true);
                    valid = false;
                }
                // Login and password are stored even when they failed validation.
                formData.login = loginField.text;
                formData.password = passwordField.text;

                // An exact string comparison, so a difference only in letter case counts as a
                // mismatch.
                if (confirmPasswordField.text != passwordField.text) {
                    confirmPasswordField.colors = errorColorBlock;
                    confirmPasswordError.text = "Les mots de passe ne correspondent pas.";
                    confirmPasswordError.gameObject.SetActive(true);
                    valid = false;
                }

                if (!Regex.IsMatch(mailField.text, "^(?(\")(\".+?(?<!\\\\)\"@)|(([0-9a-z]((\\.(?!\\.))|[-!#\\$%&'\\*\\+/=\\?\\^`\\{\\}\\|~\\w])*)(?<=[0-9a-z])@))(?(\\[)(\\[(\\d{1,3}\\.){3}\\d{1,3}\\])|(([0-9a-z][-\\w]*[0-9a-z]*\\.)+[a-z0-9][\\-a-z0-9]{0,22}[a-z0-9]))$")) {
                    mailField.colors = errorColorBlock;
                    emailError.text = "Veuillez rentrer une adresse mail valide.";
                    emailError.gameObject.SetActive(true);
                    valid = false;
                }


                // The second round trip. Its callback finishes validation and is the only place
                // onValidate is called.
                subscriptionService.IsMailUsed(mailField.text, emailAlreadyUsed => {
                    if (emailAlreadyUsed) {
                        mailField.colors = errorColorBlock;
                        emailError.text = "Cet email est déjà utilisé.";
                        emailError.gameObject.SetActive(true);
                        valid = false;
                    }
                    formData.mail = mailField.text;
                    // int.Parse throws on empty or non-numeric text, and the DateTime constructor
                    // throws on impossible values such as day 31 of month 2. Both cases end in the
                    // catch block.
                    try {
                        formData.birthdate = new DateTime(int.Parse(birthYear.text), int.Parse(birthMonth.text), int.Parse(birthday.text));
                    }
                    catch {
                        birthYear.colors = errorColorBlock;
                        birthMonth.colors = errorColorBlock;
                        birthday.colors = errorColorBlock;
                        birthdayError.text = "Cette date de naissance n'est pas valide.";
                        birthdayError.gameObject.SetActive(true);
                        valid = false;
                    }

                    // When parsing failed, formData.birthdate keeps its earlier value, so this
                    // comparison uses that value. A year later than the current one is rejected
                    // here.
                    if (formData.birthdate > DateTime.UtcNow) {
                        birthYear.colors = errorColorBlock;
                        birthMonth.colors = errorColorBlock;
                        birthday.colors = errorColorBlock;
                        birthdayError.text = "Cette date de naissance n'est pas valide.";
                        birthdayError.gameObject.SetActive(true);
                        valid = false;
                    }

                    if (onValidate != null) {
                        onValidate(valid);
                    }
                });
            });
        }
    }
}
