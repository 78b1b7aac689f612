/*
 * Plain data for the login screen. LoginViewData is serializable and holds field and placeholder
 * values, and LoginFormData carries the chosen action plus credentials that only the Login action
 * fills in.
 */
using System;
using quarefen.jalrolix.main.ui;
using quarefen.VSS;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace quarefen.jalrolix.login.ui
{
  [Serializable]
  public class LoginViewData
  {
    public string loginPlaceholder;
    public string passwordPlaceholder;
    public string login;
    public string password;
  }


  public class LoginFormData
  {
    public enum LoginFormAction
    {
      Login,
      Register,
      RecoverPassword,
      Demo
    }
    public LoginFormAction formAction;
    public string login;
    public string password;
  }
}
