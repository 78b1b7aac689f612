/*
 * Binds the generic form step to RegisterFormData for RegisterView pages.
 */
namespace quarefen.jalrolix.login.ui {
    public abstract class RegistrationFormStep : FormStep<RegisterFormData>  {
    }
}
