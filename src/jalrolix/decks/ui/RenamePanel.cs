/*
 * Modal rename field that starts hidden and is opened by Show. Both the confirm button and the
 * back button pass the field's current text to onSubmit and then hide the panel.
 */
using System;
using quarefen.VSS;
using quarefen.VSS.services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.decks.ui
{
    public class RenamePanel : MonoBehaviour
    {
        [SerializeField]
        public TMP_InputField field;
        [SerializeField]
        public Button confirmButton;

        public void Awake()
        {
            this.gameObject.SetActive(false);
        }

        public void Show(string original, Action<string> onSubmit)
        {
            var bbs = Services.Instance.GetService<BackButtonService>();
            // Back acts as confirm rather than cancel: it submits the edited text too.
            bbs.MapBackButton(() =>
            {
                if (onSubmit != null) onSubmit(field.text);
                this.gameObject.SetActive(false);
            });
            field.text = original;
            // Clears the listeners from earlier Show calls, so only this call's onSubmit runs.
            confirmButton.onClick.RemoveAllListeners();
            confirmButton.onClick.AddListener(() =>
            {
                // Removes the back mapping added above, because the panel closes without going
                // through the back button.
                bbs.PopLast();
                if (onSubmit != null) onSubmit(field.text);
                this.gameObject.SetActive(false);
            });
            this.gameObject.SetActive(true);
        }
    }
}
