/*
 * Lets the player pick one of three colors. Each color button raises the private OnChoose event,
 * and Show replaces any earlier subscriber with one that hides the chooser and then passes the
 * chosen color to its caller. A separate button pair hides the inner panel and reveals showButton,
 * which restores the panel and hides itself, while the chooser object stays active.
 */
namespace quarefen.jalrolix.game.ui {
    using quarefen.jalrolix.commons;
    using quarefen.jalrolix.commons.models;
    using System;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class ColorChooserPanel : MonoBehaviour {

        [SerializeField]
        Button blue;
        [SerializeField]
        Button red;
        [SerializeField]
        Button yellow;
        [Header("Hide/Show")]
        [SerializeField]
        GameObject panel;
        [SerializeField]
        Button hideButton;
        [SerializeField]
        Button showButton;

        /// <summary>
        /// Holds at most the one subscriber set by the latest Show; the button listeners invoke it
        /// only when it is set.
        /// </summary>
        private event Action<DeltaColor> OnChoose;

        void Awake() {
            blue.onClick.AddListener(() => {
                OnChoose?.Invoke(DeltaColor.Blue);
            });
            red.onClick.AddListener(() => {
                OnChoose?.Invoke(DeltaColor.Red);
            });
            yellow.onClick.AddListener(() => {
                OnChoose?.Invoke(DeltaColor.Yellow);
            });
            hideButton.onClick.AddListener(() => {
                panel.SetActive(false);
                showButton.gameObject.SetActive(true);
            });
            showButton.onClick.AddListener(() => {
                panel.SetActive(true);
                showButton.gameObject.SetActive(false);
            });
            // The restore button starts hidden because the panel starts open.
            showButton.gameObject.SetActive(false);
        }

        public void Show(Action<DeltaColor> callback) {
            // Clearing first means a repeated Show delivers each choice only to the latest
            // callback, and only once.
            OnChoose = null;
            gameObject.SetActive(true);
            OnChoose += (color) => {
                // The chooser hides itself before the callback runs, so the callback may call Show
                // again without being undone.
                gameObject.SetActive(false);
                callback?.Invoke(color);
            };
        }
    }
}
