/*
 * Shop slide view with two buttons that each open an external web page, plus a one-time tutorial
 * on first show.
 */
using System;
using quarefen.jalrolix.commons;
using quarefen.VSS;
using quarefen.VSS.defaults;
using quarefen.VSS.services;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class ShopView : SlideView
    {
        [SerializeField] private Button whatButton;
        [SerializeField] private Button whereButton;

        public event Action<string, System.Action, bool> OnShowTutoKey;
        
        private void Awake()
        {
            whatButton.onClick.AddListener(() =>
            {
                Application.OpenURL("https://www.jalrolix.example/concept");
            });
            
            whereButton.onClick.AddListener(() =>
            {
                Application.OpenURL("https://www.jalrolix.example/pointsdevente");
            });
        }

        public override void Show(Action callback)
        {
            // The tutorial is offered on each show until its completion callback stores the key.
            // After that only HasKey is checked, so the stored value does not matter.
            if (!PlayerPrefs.HasKey(MenuTextKeys.shopKey1))
            {
                OnShowTutoKey(MenuTextKeys.shopKey1, () => { PlayerPrefs.SetInt(MenuTextKeys.shopKey1, 1); }, true);
            }

            base.Show(callback);
        }
    }
}
