/*
 * Base for one page of a multi-page form. A SlidePanel moves the page in and out. Show(data,
 * onSubmit) stores the shared data object and a completion callback. Submit runs the subclass's
 * PopulateAndValidate and forwards the data only when it reports valid. IsNecessary lets a
 * container skip the page.
 */
using System;
using quarefen.jalrolix.commons.ui;
using UnityEngine;

namespace quarefen.jalrolix.login.ui
{
    public abstract class FormStep<T> : MonoBehaviour {
        [SerializeField] private SlidePanel slidePanel;

        protected Action<T> OnSubmit;
        protected T data;

        /// <summary>
        /// Only slides the panel in. RegisterView uses this overload, so OnSubmit and data stay
        /// unset for its steps.
        /// </summary>
        public void Show() {
            slidePanel.SlideIn();
        }

        public void Show(T data, Action<T> onSubmit) {
            this.data = data;
            this.OnSubmit = onSubmit;
            Show();
        }

        /// <summary>
        /// The callback may run later, for example after service calls. OnSubmit fires only for a
        /// valid result.
        /// </summary>
        protected void Submit() {
            PopulateAndValidate(data, valid => {
                if (valid && OnSubmit !=  null) {
                    OnSubmit(data);
                }
            });
        }

        /// <summary>
        /// Slides out to the right, while Hide slides out to the left. RegisterView calls Cancel
        /// when stepping back and Hide when stepping forward.
        /// </summary>
        public void Cancel() {
            slidePanel.SlideOutRight();
        }

        public void Hide() {
            slidePanel.SlideOutLeft();
        }

        public abstract bool IsNecessary(T formData);
        public abstract void PopulateAndValidate(T data, Action<bool> onValidate);

    }
}
