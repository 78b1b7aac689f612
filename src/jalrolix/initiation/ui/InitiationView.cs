/*
 * Runs the initiation form as a fixed two-step chain, avatar and then clan, over one shared
 * InitiationFormData. Only the clan step's submission reaches the caller.
 */
using quarefen.VSS;
using UnityEngine;

namespace quarefen.jalrolix.initiation.ui {
    public class InitiationView : FormView<InitiationFormData>
    {
        [SerializeField] private AvatarStep avatarStep;
        [SerializeField] private ClanStep clanStep;

        public override void Prepare() {
        }

        public override void Show(System.Action<InitiationFormData> onSubmit, System.Action onCancel) {
            InitiationFormData formData = new InitiationFormData();

            // The clan step starts only after the avatar step submits. Both steps receive the same
            // object, so fd2 carries both the avatar and the clan.
            avatarStep.Show(formData, fd => {
                formData = fd;
                clanStep.Show(formData, fd2 => {
                    if (onSubmit != null) {
                        onSubmit(fd2);
                    }
                });
            });
        }

        public override void Hide() {
        }
    }
}
