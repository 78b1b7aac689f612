/*
 * Drives the whole application through its login, registration, demo, profile and onboarding
 * flows, and checks one input validator on its own. AppFlowTest registers a builder for each scene
 * name, so the scenes the states load are filled with the prefabs and data that the tests later
 * reach through loginView, registerView and initiationView. Each test boots, then acts by typing
 * into fields and clicking buttons. Between actions it runs frames until a condition holds, then
 * checks the state, the recorded state changes, the saved token file, the profile and the
 * exceptions list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using quarefen.jalrolix;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.initiation;
using quarefen.jalrolix.initiation.ui;
using quarefen.jalrolix.login;
using quarefen.jalrolix.login.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.services.models;
using quarefen.VSS.defaults;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The application as the player boots it (ApplicationManager from its asset, Services and the
    /// server stand-in), with what the login, register, UI utils and onboarding scenes would hold.
    /// </summary>
    public abstract class AppFlowTest : ServerTest
    {
        /// <summary>
        /// These views are assigned by the scene builders below and stay null until their scene has
        /// been built.
        /// </summary>
        protected LoginView loginView;
        protected RegisterView registerView;
        protected InitiationView initiationView;
        /// <summary>
        /// This list is filled in order of entry by the handler BootToLogin adds; tests only check
        /// which states it contains.
        /// </summary>
        protected readonly List<ApplicationState> states = new List<ApplicationState>();

        protected static ApplicationManager App => ApplicationManager.Instance;
        protected static Profile Profile => Service<ProfileService>().Profile;
        /// <summary>
        /// A token file at this path means a login has persisted its token, and a failed login must
        /// leave no such file.
        /// </summary>
        protected string TokenFile => Path.Combine(dataPath, typeof(REST_Token).FullName + ".ff");

        protected AppFlowTest()
        {
            // Each pair gives a LoginState member one of the scene names registered in this
            // constructor, so the scenes the state loads are built by these builders.
            Scene("Login", () => new GameObject("LoginState").AddComponent<LoginState>().SetScenes(
                ("uiMain", "UIUtils"), ("popupScene", "LoginPopup"), ("loginViewScene", "LoginView"), ("registerViewScene", "Register")));
            Scene("UIUtils", () =>
            {
                UtilsManager utils = Prefab.Build<UtilsManager>();
                utils.Get<PopupView>("PopupTemplate").gameObject.MarkAsPrefab();
                utils.gameObject.SetActive(true);
            });
            Scene("LoginPopup", () => Prefab.Build<PopupView>().gameObject.SetActive(true));
            Scene("LoginView", () =>
            {
                loginView = Prefab.Build<LoginView>();
                // viewData is assigned before the object is activated.
                loginView.Set("viewData", new LoginViewData());
                loginView.gameObject.SetActive(true);
            });
            Scene("Register", () =>
            {
                // Each view built this way gets a Canvas root of its own.
                registerView = Prefab.Build<RegisterView>(Canvas());
                registerView.gameObject.AddComponent<SlidePanel>();
                // The order of this list is the order in which the register tests meet the steps.
                // Step builds under registerView.transform, so registerView must already be
                // assigned on the line above.
                registerView.Set("steps", new List<RegistrationFormStep> { Step<RegisterFirstStep>(), Step<NameStep>(), Step<ParentStep>() });
                registerView.gameObject.SetActive(true);
            });
            Scene("Initiation", () => new GameObject("InitiationState").AddComponent<InitiationState>().SetScenes(
                ("uiUtils", "UIUtils"), ("initiationViewScene", "InitiationView")));
            Scene("InitiationView", () =>
            {
                initiationView = Prefab.Build<InitiationView>(Canvas());
                // The avatar step gets its avatar list from the resources asset named avatars
                // before the view is activated.
                initiationView.Get<AvatarStep>("avatarStep").Set("availableAvatars", Resources.LoadAsset<HubyAvatars>("avatars"));
                initiationView.gameObject.SetActive(true);
            });
        }

        /// <summary>
        /// The scene handed to the builder is ignored; only the name chooses what gets built.
        /// </summary>
        static void Scene(string name, Action build) { SceneManager.SetSceneBuilder(name, s => build()); }

        static Transform Canvas() { return new GameObject("Canvas").AddComponent<Canvas>().transform; }

        R Step<R>() where R : RegistrationFormStep { return Prefab.Build<R>(registerView.transform); }

        /// <summary>The boot scene's ApplicationManager, as the player creates it; runs until the login form is shown.</summary>
        protected void BootToLogin()
        {
            Program.Boot();
            App.OnStateChange += (from, to) => states.Add(to);
            // The handler is added only after Boot returns, so a state entered during Boot itself
            // is not recorded. The loop stops once the view exists and has an onSubmit, which
            // means the login form can take input.
            Run(() => loginView && loginView.Get<Action<LoginFormData>>("onSubmit") != null);
        }

        protected void LogIn(string login, string password)
        {
            // This only types and clicks without running any frame, so callers follow it with Run
            // or RunTo.
            Type(loginView, ("loginField", login), ("passwordField", password));
            loginView.Get<Button>("loginButton").Click();
        }

        protected void RunTo(ApplicationState state, string scene = null)
        {
            // Without a scene only the state and an idle frame loop count. For example,
            // RunTo(ApplicationState.Menu, "Menu") also waits until the Menu scene is loaded.
            Run(() => App.CurrentState == state && FrameLoop.Idle && (scene == null || SceneManager.GetSceneByName(scene).isLoaded));
        }

        protected static PopupView ShownPopup(string message)
        {
            // Gives the first PopupView whose message text equals message exactly, or null; tests
            // use null to mean the popup is gone.
            return UnityEngine.Object.FindObjectsOfType<PopupView>().FirstOrDefault(p => p.Get<TextMeshProUGUI>("message").text == message);
        }

        protected static void Type(Component view, params (string field, string text)[] values)
        {
            // Text is assigned straight to each field named on the view, in the order given.
            foreach (var (field, text) in values) view.Get<TMP_InputField>(field).text = text;
        }
    }

    public class LoginFlowTests : AppFlowTest
    {
        [Fact]
        public void Logging_in_saves_the_token_and_goes_on_to_onboarding()
        {
            BootToLogin();
            // This account is expected to log in and go on to Initiation rather than to the menu.
            LogIn("newbie", "secret123");
            RunTo(ApplicationState.Initiation);
            Assert.True(File.Exists(TokenFile));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void A_wrong_password_shows_the_alert_and_stays_in_Login()
        {
            BootToLogin();
            LogIn("player1", "wrong");
            // The loop waits for the alert and the popup is then looked up again. A failed login
            // alert shows only its yes button and keeps Login without a token file.
            Run(() => ShownPopup("Echec de connection"));
            PopupView alert = ShownPopup("Echec de connection");
            Assert.True(alert.Get<Button>("yesButton").gameObject.activeSelf);
            Assert.False(alert.Get<Button>("noButton").gameObject.activeSelf);
            Assert.Equal(ApplicationState.Login, App.CurrentState);
            Assert.False(File.Exists(TokenFile));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_demo_builds_the_demo_profile_then_opens_the_menu()
        {
            BootToLogin();
            loginView.Get<Button>("demoButton").Click();
            // The demo button leads through DemoDataRetrieve, and the profile it builds must have
            // collection deltas and decks.
            RunTo(ApplicationState.Menu, "Menu");
            Assert.Contains(ApplicationState.DemoDataRetrieve, states);
            Assert.True(Profile.isDemoProfile);
            Assert.NotEmpty(Profile.collection.Deltas);
            Assert.NotEmpty(Profile.decks);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_back_key_on_the_login_screen_asks_before_quitting()
        {
            BootToLogin();
            const string question = "Etes vous sûr de vouloir quitter ?";
            // Escape is pressed twice. Answering no the first time must close the question without
            // quitting, and answering yes the second time must request the quit.
            Input.PressKey(KeyCode.Escape);
            Run(() => ShownPopup(question));
            ShownPopup(question).Get<Button>("noButton").Click();
            Assert.Null(ShownPopup(question));
            Assert.False(Application.quitRequested);
            Input.PressKey(KeyCode.Escape);
            Run(() => ShownPopup(question));
            ShownPopup(question).Get<Button>("yesButton").Click();
            Assert.True(Application.quitRequested);
            Assert.Empty(exceptions);
        }
    }

    public class ProfileFlowTests : AppFlowTest
    {
        [Fact]
        public void The_profile_is_retrieved_from_the_server_then_the_menu_opens()
        {
            BootToLogin();
            LogIn("player1", "secret123");
            RunTo(ApplicationState.Menu, "Menu");
            // A known account skips Initiation and passes through DataRetrieve. The values checked
            // below are what the server gives player1: level 3, 1250 lux, blue clan, the avatar
            // named homme, one trophy, 18 deltas and 2 decks.
            Assert.Contains(ApplicationState.DataRetrieve, states);
            Assert.DoesNotContain(ApplicationState.Initiation, states);
            Assert.Equal("player1", Profile.user);
            Assert.Equal((3, 1250, HubyClan.blue, "homme"), (Profile.level, Profile.lux, Profile.clan.hubyClan, Profile.avatar.name));
            Assert.Single(Profile.trophies);
            Assert.Equal(18, Profile.collection.Deltas.Count);
            Assert.Equal(2, Profile.decks.Count);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void A_failed_profile_fetch_offers_a_retry_that_works()
        {
            const string question = "Une erreur est survenue, voulez vous réessayer ?";
            BootToLogin();
            Login();
            REST_Token token = Service<RESTService>().Token;
            string access = token.access_token;
            // The access token is spoilt before OnInitiationOver starts the profile fetch, so the
            // fetch fails and the retry question shows while the state stays DataRetrieve.
            token.access_token = "refused";
            App.OnInitiationOver();
            Run(() => ShownPopup(question));
            Assert.Equal(ApplicationState.DataRetrieve, App.CurrentState);
            // The token is put back before yes is clicked, so the retried fetch succeeds and the
            // menu opens.
            token.access_token = access;
            ShownPopup(question).Get<Button>("yesButton").Click();
            RunTo(ApplicationState.Menu, "Menu");
            Assert.Equal("player1", Profile.user);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void Onboarding_sends_avatar_and_clan_then_retrieves_the_profile_retrying_when_the_server_is_down()
        {
            const string question = "Une erreur est survenue, voulez vous réessayer ?";
            BootToLogin();
            LogIn("newbie", "secret123");
            // This waits until the avatar step has its OnSubmit, so the clicks below reach a wired
            // form.
            Run(() => initiationView && initiationView.Get<AvatarStep>("avatarStep").Get<Action<InitiationFormData>>("OnSubmit") != null);
            RESTService rest = Service<RESTService>();
            Uri api = rest.Get<Uri>("apiBaseUri");
            // The service is pointed at a local address where requests fail, so sending the
            // onboarding choices brings up the retry question.
            rest.Set("apiBaseUri", new Uri("http://127.0.0.1:1/"));
            initiationView.Get<AvatarStep>("avatarStep").Get<Button>("avatarFemaleButton").Click();
            initiationView.Get<ClanStep>("clanStep").Get<Button>("redClanButton").Click();
            Run(() => ShownPopup(question));
            // Once the error question is shown, no waiting popup may be left behind.
            Assert.Null(ShownPopup("Merci de patienter"));
            rest.Set("apiBaseUri", api);
            ShownPopup(question).Get<Button>("yesButton").Click();
            RunTo(ApplicationState.Menu, "Menu");
            Assert.Contains(ApplicationState.DataRetrieve, states);
            // The female avatar and red clan clicked before the failure must reach the profile
            // after the retry.
            Assert.Equal((HubyClan.red, "femme"), (Profile.clan.hubyClan, Profile.avatar.name));
            Assert.Empty(exceptions);
        }
    }

    public class RegisterFlowTests : AppFlowTest
    {
        RegistrationFormStep Current => registerView.Get<RegistrationFormStep>("currentStep");

        void OpenRegister()
        {
            BootToLogin();
            loginView.Get<Button>("signupButton").Click();
            Assert.IsType<RegisterFirstStep>(Current);
        }

        void Confirm()
        {
            registerView.Get<Button>("confirmButton").Click();
            // Confirm runs frames until the loop is idle, so the checks that a confirm starts,
            // including server answers, have settled before the next assertion.
            Run(() => FrameLoop.Idle);
        }

        void FillFirst(string login, string password, string confirm, string mail, object day, object month, object year)
        {
            // The date parts are objects and are typed as their ToString text, so ints can be
            // passed.
            Type(Current, ("loginField", login), ("passwordField", password), ("confirmPasswordField", confirm), ("mailField", mail),
                ("birthday", day.ToString()), ("birthMonth", month.ToString()), ("birthYear", year.ToString()));
        }

        /// <summary>
        /// An error counts as shown when its label's object is active, whatever its text.
        /// </summary>
        bool Shown(string error) { return Current.Get<TextMeshProUGUI>(error).gameObject.activeSelf; }

        [Fact]
        public void Registering_subscribes_the_account_then_logs_it_in()
        {
            OpenRegister();
            FillFirst("newplayer", "password1", "password1", "new@example.com", 14, 5, 1990);
            Confirm();
            // A 1990 birth date means no parent step: NameStep follows the first step, and its
            // confirm ends the form. The first name is typed with surrounding spaces.
            Type(Assert.IsType<NameStep>(Current), ("firstNameField", " Léa "), ("lastNameField", "Durand"));
            Confirm();
            RunTo(ApplicationState.Initiation);
            Assert.True(File.Exists(TokenFile));
            // After the flow, the login must be reported as used, which shows the account was
            // subscribed.
            Assert.True(Await<bool>(cb => Service<SubscriptionService>().IsLoginUsed("newplayer", cb)));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_first_step_refuses_empty_malformed_and_used_fields()
        {
            OpenRegister();
            RegistrationFormStep first = Current;
            Confirm();
            // An empty form must show these four errors; confirmPasswordError is not checked here.
            Assert.All(new[] { "loginError", "passwordError", "emailError", "birthdayError" }, e => Assert.True(Shown(e), e));

            // Each value breaks a rule: a two-letter login, a short password, a confirmation that
            // differs, a bad mail and a birth year next year. All five errors are expected.
            FillFirst("ab", "short", "other", "not-a-mail", 1, 1, DateTime.Today.Year + 1);
            Confirm();
            Assert.All(new[] { "loginError", "passwordError", "confirmPasswordError", "emailError", "birthdayError" }, e => Assert.True(Shown(e), e));

            // Fields that pass every local rule but belong to an existing account bring the two
            // "already used" messages and no others. The form must also stay on the same step
            // object.
            FillFirst("player1", "password1", "password1", "player1@example.com", 14, 5, 1990);
            Confirm();
            Assert.Equal("Ce pseudo est déjà utilisé.", first.Get<TextMeshProUGUI>("loginError").text);
            Assert.Equal("Cet email est déjà utilisé.", first.Get<TextMeshProUGUI>("emailError").text);
            Assert.False(Shown("passwordError") || Shown("confirmPasswordError") || Shown("birthdayError"));
            Assert.Same(first, Current);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_parent_step_comes_only_under_13_and_needs_the_agreement()
        {
            OpenRegister();
            // A birth date ten years back is under 13, which adds ParentStep after NameStep.
            DateTime birth = DateTime.Today.AddYears(-10);
            FillFirst("kiddo", "password1", "password1", "kid@example.com", birth.Day, birth.Month, birth.Year);
            Confirm();
            // The second confirm hits the empty NameStep and must show both name errors.
            Confirm();
            Assert.True(Shown("firstNameError") && Shown("lastNameError"));
            Type(Current, ("firstNameField", "Tom"), ("lastNameField", "Petit"));
            Confirm();
            ParentStep parent = Assert.IsType<ParentStep>(Current);
            // At the parent step the account is not yet subscribed, so the login is still free.
            Assert.False(Await<bool>(cb => Service<SubscriptionService>().IsLoginUsed("kiddo", cb)));
            Type(parent, ("parentMail", "parent@example.com"));
            Confirm();
            Assert.True(Shown("toggleError"));
            // Setting isOn through the property raises onValueChanged, unlike
            // SetIsOnWithoutNotify. Until the box is ticked, confirm shows toggleError.
            parent.Get<Toggle>("agreement").isOn = true;
            Confirm();
            RunTo(ApplicationState.Initiation);
            Assert.Empty(exceptions);
        }
    }

    public class IntFieldValidatorTests : EngineTest
    {
        [Fact]
        public void An_int_field_takes_digits_within_its_bounds_and_its_digit_count()
        {
            var day = ScriptableObject.CreateInstance<IntFieldValidator>();
            // The day validator allows at most two digits, with values from 1 to 31.
            JsonUtility.FromJsonOverwrite("{\"maxDigit\":2,\"minInt\":1,\"maxInt\":31}", day);
            string Typed(string keys)
            {
                // Each call types into a new field, so the results do not affect one another.
                var field = new GameObject("day").AddComponent<TMP_InputField>();
                field.inputValidator = day;
                field.Type(keys);
                return field.text;
            }
            // "0a15" gives 01: the letter is dropped and the 5 would be a third digit. "35" gives
            // 3, as 35 is above 31. "00" gives 0: a lone 0 is kept, but 00 at full length is
            // refused.
            Assert.Equal("01", Typed("0a15"));
            Assert.Equal("3", Typed("35"));
            Assert.Equal("0", Typed("00"));
        }
    }
}
