/*
 * Drives the login screen. It loads the main UI scene, then the popup, login and register views,
 * and answers the login form. A login shows a loading popup while RESTService authenticates, and
 * success is handed to ApplicationManager. Registration goes through SubscriptionService and, on
 * success, logs in with the new mail and password. One popup view is reused for loading and error
 * messages by preparing it again each time.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.login.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.services.models;
using quarefen.scenesmanagement;
using quarefen.VSS;
using quarefen.VSS.defaults;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace quarefen.jalrolix.login
{
  public class LoginState : AppState
  {
    // SCENES IN UI VIEW
    [SerializeField] [Scene] SceneStruct uiMain;
    [SerializeField] [Scene] SceneStruct loginViewScene;
    [SerializeField] [Scene] SceneStruct registerViewScene;
    [SerializeField] [Scene] SceneStruct popupScene;

    private LoginView loginView;
    private PopupView popupView;
    private RegisterView registerView;

    public void Start()
    {
      // Single mode replaces the loaded scenes. The three views then load additively one after
      // another, each inside the previous callback, so the login form is shown only once all of
      // them exist.
      SceneLoader.Load(uiMain,
          (() =>
          {
            ViewLoader.Load(popupScene, (PopupView pv) =>
            {
              popupView = pv;
              ViewLoader.Load(loginViewScene, (LoginView lv) =>
                    {
                      ViewLoader.Load(registerViewScene, (RegisterView rv) =>
                      {
                        loginView = lv;
                        registerView = rv;

                        loginView.Prepare(new LoginViewData());
                        ShowLogin();
                      }, LoadSceneMode.Additive);
                    }, LoadSceneMode.Additive);
            }, LoadSceneMode.Additive);
          }), LoadSceneMode.Single);
    }

    private void ShowLogin()
    {
      loginView.Show(OnLoginForm, null);
    }

    private void OnLoginForm(LoginFormData loginForm)
    {
      switch (loginForm.formAction)
      {
        case LoginFormData.LoginFormAction.Login:
          Login(loginForm.login, loginForm.password);
          break;
        case LoginFormData.LoginFormAction.RecoverPassword:
          ShowRecoverPassword();
          break;

        case LoginFormData.LoginFormAction.Register:
          ShowSubscribe();
          break;
        case LoginFormData.LoginFormAction.Demo:
          DemoLogin();
          break;
        default:
          break;
      }
    }

    private void Login(string login, string password)
    {
      popupView.Prepare(new PopupViewData { popupType = PopupType.loading, message = "Connection..." });
      popupView.Show();
      RESTService rest = Services.Instance.GetService<RESTService>();
      rest.Authenticate(new AuthenticationData { login = login, password = password }, (bool success) =>
      {
        if (success)
        {
          OnLogin();
        }
        else
        {
          Debug.LogError("LOGINSTATE :: ERROR ON LOGIN");
          // The loading popup is hidden before the same view is prepared again as an alert with an
          // OK button.
          popupView.Hide();

          popupView.Prepare(new PopupViewData { popupType = PopupType.alert, message = "Echec de connection", yesText = "OK" });
          popupView.Show();
        }
      });
    }

    private void DemoLogin()
    {
      ApplicationManager.Instance.OnDemoStarted();
    }

    private void OnLogin()
    {
      ApplicationManager.Instance.OnLoginOver();
    }

    private void ShowRecoverPassword()
    {
    }

    private void ShowSubscribe()
    {
      registerView.Show((RegisterFormData fd) => { Subscribe(fd); }, null);
    }

    private void Subscribe(RegisterFormData formData)
    {
      popupView.Prepare(new PopupViewData { popupType = PopupType.loading, message = "Enregistrement..." });
      popupView.Show();

      SubscriptionService subService = Services.Instance.GetService<SubscriptionService>();

      // The service reports a success flag and an error, and both go to OnSubscribe together with
      // the submitted form.
      subService.Subscribe(formData, (bool success, REST_Error error) =>
      {
        OnSubscribe(formData, success, error);
      });
    }

    private void OnSubscribe(RegisterFormData data, bool success, REST_Error error)
    {
      if (!success)
      {
        // SHOW POPUP ERROR
        popupView.Prepare(new PopupViewData { message = "Une erreur est survenue durant l'enregistrement, veuillez réessayer. Erreur " + error, yesText = "Continuer", popupType = PopupType.alert });
        // Whichever popup callback fires, the register view returns to its first step so the form
        // can be filled in again. The error value is appended to the message by string
        // concatenation.
        popupView.Show((bool b) =>
        {
          // BACK TO BEGIN
          registerView.BackToFirstStep();
        }, () => { registerView.BackToFirstStep(); });
      }
      else
      {
        // The registered mail serves as the login name, so a successful registration flows
        // straight into the same authentication path as the login button.
        Login(data.mail, data.password);
      }
    }
  }
}
