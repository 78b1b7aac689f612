/*
 * Login form that turns button presses into LoginFormData submissions for whoever called Show, and
 * opens an external page for password recovery. Start wires the buttons, builds a quit popup once,
 * and maps the device back button to it.
 */
using System;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.login.ui {
    public class LoginView : FormView<LoginViewData, LoginFormData> {
        [SerializeField] private TMP_InputField loginField;
        [SerializeField] private TextMeshProUGUI loginPlaceholder;

        [SerializeField] private TMP_InputField passwordField;
        [SerializeField] private TextMeshProUGUI passwordPlaceholder;

        [SerializeField] private Button loginButton;
        [SerializeField] private Button signupButton;
        [SerializeField] private Button recoverPasswordButtton;
        [SerializeField] private Button demoButton;

        private Action<LoginFormData> onSubmit;
        private PopupView quitPopup;

        private void Start() {
            loginButton.onClick.AddListener(OnLoginButton);
            signupButton.onClick.AddListener(OnSignupButton);
            recoverPasswordButtton.onClick.AddListener(OnRecoverPasswordButton);
            demoButton.onClick.AddListener(OnDemoButton);

            PrepareQuitPopup();
            MapBackButton();
        }

        public override void Prepare(LoginViewData data) {
            loginPlaceholder.text = viewData.loginPlaceholder;
            passwordPlaceholder.text = viewData.passwordPlaceholder;

            loginField.text = viewData.login;
            passwordField.text = viewData.password;
        }

        public override void Hide() {
        }

        /// <summary>
        /// Only stores the submit handler. The buttons call it directly, so Show must run before
        /// any login, signup or demo press.
        /// </summary>
        public override void Show(Action<LoginFormData> onSubmit, Action onFormCancel) {
            this.onSubmit = onSubmit;
        }

        private void OnLoginButton() {
            // Login and password are read from the input fields at press time; the register and
            // demo actions send only the action.
            onSubmit(new LoginFormData {
                formAction = LoginFormData.LoginFormAction.Login,
                login = loginField.text,
                password = passwordField.text
            });
        }

        private void OnSignupButton() {
            onSubmit(new LoginFormData {
                formAction = LoginFormData.LoginFormAction.Register
            });
        }

        private void OnRecoverPasswordButton() {
            // Opens the password recovery page in the system browser instead of submitting a form
            // action.
            Application.OpenURL("https://www.gameportal.example/motdepasseoublie");
        }

        private void OnDemoButton() {
            onSubmit(new LoginFormData {
                formAction = LoginFormData.LoginFormAction.Demo
            });
        }

        private void PrepareQuitPopup() {
            // Created once per view through UtilsManager and reused on every back press.
            quitPopup = UtilsManager.Instance.CreatePopup();

            PopupViewData popupData = new PopupViewData {
                message = "Etes vous sûr de vouloir quitter ?",
                noText = "Annuler",
                yesText = "Oui",
                popupType = PopupType.dialog
            };

            quitPopup.Prepare(popupData);
        }

        private void MapBackButton() {
            BackButtonService backButtonService = Services.Instance.GetService<BackButtonService>();
            // The handler is mapped again after a cancel or after the popup's second callback, so
            // later back presses reopen the quit question. Confirming quits the application, which
            // has no effect in the editor.
            backButtonService.MapBackButton(() => {
                quitPopup.Show(confirm => {
                    if (confirm) {
                        Application.Quit();
                    }
                    else {
                        MapBackButton();
                    }
                }, () => { MapBackButton(); });
            });
        }
    }
}
