/*
 * Scene-wide helper reached through a lazily found singleton. It creates popups from a template,
 * puts a login prompt in front of features for demo profiles, and shows the rules view, which it
 * prepares once in Start.
 */
using System;
using quarefen.jalrolix;
using quarefen.jalrolix.services;
using quarefen.VSS;
using quarefen.VSS.defaults;
using TMPro;
using UnityEngine;

public class UtilsManager : MonoBehaviour
{
    private static UtilsManager instance;

    [SerializeField] private PopupView PopupTemplate = default;
    [SerializeField] private RulesView rulesView = default;

    public static UtilsManager Instance
    {
        get
        {
            // Falls back to a scene search when Awake has not run yet or the instance is gone. If
            // none is found it logs and returns null, and the next access searches again.
            if (instance == null)
            {
                instance = FindObjectOfType<UtilsManager>();
                if (instance == null)
                {
                    Debug.Log("No UtilsManager was found but one script depends on it");
                }
            }

            return instance;
        }
    }

    private void Awake()
    {
        if (instance != null)
        {
            if (instance != this)
            {
                // Removes only this duplicate component and keeps its GameObject, so the first
                // registered instance stays the singleton.
                Destroy(this);
            }
        }
        else
        {
            instance = this;
        }
    }

    private void Start()
    {
        rulesView.Prepare(null);
    }

    public PopupView CreatePopup()
    {
        // Each call makes a new popup parented under this manager's transform.
        return Instantiate(PopupTemplate, this.transform);
    }

    #region connexionWall
    public void ShowConnectionWall(Action onWallPassed)
    {
        // Non-demo profiles pass straight through and the callback runs at once; demo profiles get
        // a dialog instead.
        if (!Services.Instance.GetService<ProfileService>().Profile.isDemoProfile)
        {
            if (onWallPassed != null) onWallPassed();
            return;
        }

        PopupView popup = CreatePopup();
        PopupViewData data = new PopupViewData
        {
            message = "Vous devez vous connecter pour accéder à cette fonctionnalité",
            noText = "Plus tard",
            yesText = "Connection",
            popupType = PopupType.dialog
        };

        popup.Prepare(data);
        // Choosing yes only opens the login flow. onWallPassed is tied to the popup's second
        // callback, not to the answer.
        popup.Show((bool connect) =>
       {
           if (connect)
           {
               ApplicationManager.Instance.OpenLogin();
           }
       }, () =>
       {
           if (onWallPassed != null) onWallPassed();
       });
    }
    #endregion

    #region rulesView
    public void ShowRules()
    {
        rulesView.Show();
    }
    #endregion
}
