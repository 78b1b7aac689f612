/*
 * Binds the generic form step to InitiationFormData for initiation steps.
 */
using quarefen.jalrolix.login.ui;

namespace quarefen.jalrolix.initiation.ui {
    public abstract class InitiationFormStep : FormStep<InitiationFormData>  {
    }
}
