/*
 * Multi-page registration form over one shared RegisterFormData. The Confirm button validates the
 * current step and moves forward to the next step whose IsNecessary returns true. The form
 * finishes after the last step. Cancel and the mapped back button move backward the same way and
 * leave the form before the first step. Steps read the data as it stands, so a step's necessity
 * can depend on what earlier steps stored.
 */
using System.Collections.Generic;
using quarefen.jalrolix.commons.ui;
using quarefen.VSS;
using quarefen.VSS.services;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.login.ui {
    public class RegisterView : FormView<RegisterFormData> {
        /// <summary>
        /// Order here sets the page order. OnConfirm and OnCancel find positions with IndexOf, so a
        /// step listed twice always resolves to its first position.
        /// </summary>
        [SerializeField] private List<RegistrationFormStep> steps;
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button cancelButton;

        private RegistrationFormStep currentStep;
        private SlidePanel slidePanel;

        /// <summary>
        /// Created once in Awake and kept for the view's lifetime, so values stay between Show
        /// calls.
        /// </summary>
        private RegisterFormData formData;

        private System.Action<RegisterFormData> onFormComplete;
        private System.Action onCancelForm;

        private void Awake() {
            confirmButton.onClick.AddListener(OnConfirm);
            // Removes the last BackButtonService entry before stepping back.
            cancelButton.onClick.AddListener(() => {
                BackButtonService backButtonService = Services.Instance.GetService<BackButtonService>();
                backButtonService.PopLast();
                OnCancel();
            });
            slidePanel = GetComponentInChildren<SlidePanel>();
            formData = new RegisterFormData();
        }

        public override void Prepare() {
        }

        /// <summary>
        /// Every Show restarts at steps[0] even if formData already holds values. The first step is
        /// shown without a necessity check.
        /// </summary>
        public override void Show(System.Action<RegisterFormData> onSubmit, System.Action onCancel) {
            Debug.Log("show");
            BackButtonService backButtonService = Services.Instance.GetService<BackButtonService>();

            backButtonService.MapBackButton(() => {
                OnCancel();
            });

            onFormComplete = onSubmit;
            onCancelForm = onCancel;
            slidePanel.SlideIn();
            currentStep = steps[0];
            currentStep.Show();
        }

        public override void Hide() {
            slidePanel.SlideOutRight();
        }

        /// <summary>
        /// Steps that report invalid leave the view where it was, so their own error display is all
        /// the user sees.
        /// </summary>
        private void OnConfirm() {
            currentStep.PopulateAndValidate(formData, valid => {
                if (!valid) {
                    return ;
                }

                currentStep.Hide();
                int nextStepIndex;

                // Skips forward over steps whose IsNecessary is false. For example, with steps
                // [first, name, parent] and NeedParentalAuth false, the index reaches 3, which
                // equals Count, and the form completes.
                do {
                    nextStepIndex = steps.IndexOf(currentStep) + 1;
                    if (nextStepIndex >= steps.Count) {
                        // Called without a null check, so Show must have been given a non-null
                        // onSubmit.
                        onFormComplete(formData);
                        return;
                    }

                    currentStep = steps[nextStepIndex];
                } while (!currentStep.IsNecessary(formData));
                currentStep.Show();
                BackButtonService backButtonService = Services.Instance.GetService<BackButtonService>();
                // The back mapping is added again each time the form moves forward.
                backButtonService.MapBackButton(() => {
                    OnCancel();
                });
            });


        }

        /// <summary>
        /// Mirrors OnConfirm backward, skipping steps that are not needed. Going back from the
        /// first necessary step calls the cancel callback and slides the whole view out.
        /// </summary>
        private void OnCancel() {
            currentStep.Cancel();
            int previousStepIndex;
            do {
                previousStepIndex = steps.IndexOf(currentStep) - 1;
                if (previousStepIndex < 0) {
                    if (onCancelForm != null) {
                        onCancelForm();
                    }
                    Hide();
                    return;
                }

                currentStep = steps[previousStepIndex];
            } while (!currentStep.IsNecessary(formData));

            currentStep.Show();
        }

        /// <summary>
        /// Steps back one necessary step per OnCancel call until steps[0] is current. Show must
        /// have set currentStep first, because OnCancel calls Cancel on it.
        /// </summary>
        public void BackToFirstStep() {
            while (currentStep != steps[0]) {
                OnCancel();
            }
        }
    }
}
