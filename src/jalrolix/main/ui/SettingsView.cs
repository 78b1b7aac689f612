/*
 * Settings panel that wires the logout, login, close and tutorial-replay buttons once in Awake and
 * shows the app version. Prepare(profile) must be called with the current profile to choose which
 * buttons and texts appear.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.main.recon;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using quarefen.jalrolix.services;
using quarefen.jalrolix.ui;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace quarefen.jalrolix.main.ui
{
    public class SettingsView : SlideView
    {
        [SerializeField] private Button logoutButton;
        [SerializeField] private Button loginButton;
        [SerializeField] private Button closeButton;
        [SerializeField] private Button tutoButton;
        [SerializeField] private TextMeshProUGUI versionText;
        [SerializeField] private TextMeshProUGUI tournamentText;

        private void Awake()
        {
            logoutButton.onClick.AddListener(Logout);
            loginButton.onClick.AddListener(Login);
            closeButton.onClick.AddListener(Close);
            tutoButton.onClick.AddListener(() =>
            {
                // Deleting the completion key and saving before opening the game makes the game
                // tutorial run again.
                PlayerPrefs.DeleteKey(GameTutoKeys.COMPLETED_GAME_TUTO);
                PlayerPrefs.Save();
                ApplicationManager.Instance.OpenGame();
            });
            
            versionText.text = "Version " + Application.version;
        }

        public void Prepare(Profile profile)
        {
            Prepare();
            // Demo profiles see only the login button. Other profiles see the logout button and
            // their tournament identifier.
            loginButton.gameObject.SetActive(profile.isDemoProfile);
            logoutButton.gameObject.SetActive(!profile.isDemoProfile);
            tournamentText.gameObject.SetActive(!profile.isDemoProfile);
            tournamentText.text = "Identifiant de tournoi : " + profile.idTournoi;

            // The replay button appears only when the tutorial has been completed, meaning its key
            // exists and holds 1. Any other stored value hides the button.
            bool hasSeenGameTuto = PlayerPrefs.HasKey(GameTutoKeys.COMPLETED_GAME_TUTO) &&
                                   PlayerPrefs.GetInt(GameTutoKeys.COMPLETED_GAME_TUTO) == 1;
            tutoButton.gameObject.SetActive(hasSeenGameTuto);
        }

        private void Logout()
        {
            RESTService service = Services.Instance.GetService<RESTService>();
            // The login screen opens only in the service's logout callback, after logout
            // completes.
            service.Logout(() => { ApplicationManager.Instance.OpenLogin(); });
        }

        private void Login()
        {
            ApplicationManager.Instance.OpenLogin();
        }

        private void Close()
        {
            Hide(SlideHideDirection.Down, null);
        }
    }
}
