/*
 * At start, subscribes to the Button on the same GameObject so each click asks UtilsManager to
 * show the rules. A Button component must be present.
 */
using UnityEngine;
using UnityEngine.UI;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.jalrolix.services;
using quarefen.jalrolix.commons.ui;

namespace quarefen.jalrolix.game.ui
{
    public class BonusHelpButton : MonoBehaviour
    {
        void Start()
        {
            Button btn = GetComponent<Button>();

            btn.onClick.AddListener(() => {
                UtilsManager.Instance.ShowRules();
            });
        }
    }

}
