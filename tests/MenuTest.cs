/*
 * Builds the menu test harness for tests that run the app up to the menu. The constructor only
 * registers scene builders with SceneManager, so each view is built, patched and stored in its
 * field when the app loads that scene by name. Prefab.Build creates the view's tree, and Finish
 * fills the empty fields, adds the components the views use and activates the root. BootMenu
 * drives ApplicationManager until MenuShown holds. The remaining helpers read popups and text, tap
 * and drag cards, send scans and put a QR frame in front of the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using quarefen.jalrolix;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.decks;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.game;
using quarefen.jalrolix.main;
using quarefen.jalrolix.main.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.ui;
using quarefen.VSS;
using quarefen.VSS.defaults;
using TBEasyWebCam;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZXing;
using ZXing.QrCode;

namespace Game.Tests
{
    /// <summary>
    /// The menu as the program reaches it: the scenes the menu and deck states load hold the views
    /// a prefab would (built with Prefab), and the app boots through ApplicationManager after a
    /// login, as the Player does, up to the menu.
    /// </summary>
    public abstract class MenuTest : ServerTest
    {
        /// <summary>
        /// Set by BootMenu. The view fields below stay null until their scene's builder runs, so a
        /// test reads them only after BootMenu or after opening that screen.
        /// </summary>
        protected ApplicationManager app;
        protected MainMenuState menu;
        protected MenuSectionView sections;
        protected PlayView play;
        protected ReconView recon;
        protected DeltaView deltas;
        protected QuestsView quests;
        protected ShopView shop;
        protected TutoView tuto;
        protected SettingsView settings;
        protected LeaderboardView leaderboard;
        protected StoryView story;
        protected DeckEditorView editor;
        protected CollectionPickerView picker;

        /// <summary>
        /// Finish fills only fields whose declared type is exactly one of these keys, loading the
        /// named ScriptableObject from Resources.
        /// </summary>
        static readonly Dictionary<Type, string> assets = new Dictionary<Type, string>
        {
            { typeof(Deltas), "deltas" }, { typeof(HubyTrophies), "trophies" }, { typeof(HubyClans), "clans" },
        };

        /// <summary>
        /// Nothing is built here. Each lambda runs when SceneManager loads the scene of that name,
        /// so, for example, tuto is set only once the Tuto scene has loaded.
        /// </summary>
        protected MenuTest()
        {
            Scene("UIUtils", () => Finish(Prefab.Build<UtilsManager>()));
            // The menu field set here is one of the two conditions MenuShown waits for.
            Scene("Menu", () => menu = Finish(Prefab.Build<MainMenuState>().SetScenes(("menuSectionsScene", "MenuSections"), ("playScene", "Play"), ("reconScene", "Recon"), ("deltasScene", "Deltas"), ("questsScene", "Quests"), ("shopScene", "Shop"), ("tutoScene", "Tuto"), ("uiUtilsScene", "UIUtils"))));
            Scene("MenuSections", () =>
            {
                sections = Prefab.Build<MenuSectionView>();
                // Each SectionButton gets its Button and LayoutElement before Finish, which
                // activates the root last, so they exist when the buttons wake.
                foreach (SectionButton b in sections.GetComponentsInChildren<SectionButton>(true)) { b.gameObject.AddComponent<Button>(); b.gameObject.AddComponent<LayoutElement>(); }
                Finish(sections);
            });
            Scene("Play", () =>
            {
                play = Prefab.Build<PlayView>().SetScenes(("settingsScene", "Settings"), ("leaderboardScene", "Leaderboard"), ("storyScene", "Story"));
                // The quit button is moved under a new empty demoBar child.
                play.Get<Button>("quitDemoModeButton").transform.SetParent(Child(play, "demoBar"), false);
                Finish(play);
            });
            Scene("Settings", () => settings = Finish(Prefab.Build<SettingsView>()));
            Scene("Leaderboard", () =>
            {
                leaderboard = Prefab.Build<LeaderboardView>();
                // All three filter toggles join filterGroup and allToggle starts on, so one filter
                // is selected when the view wakes.
                foreach (string t in new[] { "allToggle", "circlesToggle", "clanToggle" }) leaderboard.Get<Toggle>(t).group = leaderboard.Get<ToggleGroup>("filterGroup");
                leaderboard.Get<Toggle>("allToggle").isOn = true;
                Finish(leaderboard);
            });
            Scene("Story", () =>
            {
                story = Prefab.Build<StoryView>();
                story.Get<GameObject>("nextStoryButton").AddComponent<Button>();
                Finish(story);
            });
            Scene("Recon", () => recon = Finish(Prefab.Build<ReconView>(null, 4)));
            Scene("Deltas", () =>
            {
                deltas = Prefab.Build<DeltaView>(null, 3);
                DeckPreviewPanel preview = deltas.GetComponentInChildren<DeckPreviewPanel>(true);
                // Fills three stacks of four DeltaUI parts each, twelve cards in all.
                foreach (string s in new[] { "firstStack", "secondStack", "thirdStack" })
                    preview.Set(s, Enumerable.Range(0, 4).Select(i => Part<DeltaUI>(preview.transform)).ToList());
                TextMeshProUGUI explanation = deltas.GetComponentInChildren<DeltaZoomPanel>(true).Get<TextMeshProUGUI>("bonusExplainationText");
                // The explanation text is moved under a new explanationBox child of its former
                // parent.
                explanation.transform.SetParent(Child(explanation.transform.parent, "explanationBox"), false);
                Finish(deltas);
            });
            Scene("Quests", () =>
            {
                quests = Prefab.Build<QuestsView>();
                // Each DefiManager gets a new button child carrying a Button.
                foreach (DefiManager d in quests.GetComponentsInChildren<DefiManager>(true)) Child(d, "button").gameObject.AddComponent<Button>();
                TrophiesView trophies = quests.Get<TrophiesView>("trophiesView");
                // Builds two rows, each holding two TrophyObject parts.
                trophies.Set("rows", Enumerable.Range(0, 2).Select(r =>
                {
                    TrophyRow row = Part<TrophyRow>(trophies.transform);
                    row.Set("trophyObjects", Enumerable.Range(0, 2).Select(i => Part<TrophyObject>(row.transform)).ToList());
                    return row;
                }).ToList());
                Finish(quests);
            });
            Scene("Shop", () => shop = Finish(Prefab.Build<ShopView>()));
            Scene("Tuto", () =>
            {
                tuto = Prefab.Build<TutoView>(null, 3);
                tuto.gameObject.AddComponent<CanvasGroup>();
                Child(tuto, "blinker").gameObject.AddComponent<Blinker>().gameObject.AddComponent<Image>();
                Finish(tuto);
            });
            Scene("Deck", () => Finish(Prefab.Build<DeckAppState>().SetScenes(("deckEditorScene", "DeckEditor"), ("collectionScene", "CollectionPicker"), ("uiUtilsScene", "UIUtils"), ("tutoScene", "Tuto"))));
            Scene("DeckEditor", () =>
            {
                editor = Prefab.Build<DeckEditorView>();
                // Twelve slots are laid out as three stacks of four. For k = 9, stack is 9 / 4 = 2
                // and position is 9 % 4 = 1.
                editor.Set("deltaEditors", Enumerable.Range(0, 12).Select(k =>
                {
                    DeltaEditor slot = Part<DeltaEditor>(editor.transform);
                    slot.Set("stack", k / 4);
                    slot.Set("position", k % 4);
                    return slot;
                }).ToList());
                Finish(editor);
            });
            Scene("CollectionPicker", () =>
            {
                picker = Prefab.Build<CollectionPickerView>(null, 3);
                Child(picker, "slidePanel").gameObject.AddComponent<SlidePanel>();
                Finish(picker);
            });
            // This scene only adds a GameAppState on a new object and does not run Finish.
            Scene("Game", () => new GameObject("GameAppState").AddComponent<GameAppState>());
        }

        /// <summary>
        /// The builder ignores the scene argument it is given.
        /// </summary>
        static void Scene(string name, Action build) { SceneManager.SetSceneBuilder(name, s => build()); }

        /// <summary>A new, empty child object of the given name under the component.</summary>
        static Transform Child(Component parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.transform;
        }

        /// <summary>A part of a prefab, built and active under its parent.</summary>
        static T Part<T>(Transform parent) where T : Component
        {
            // Each part activates itself, because Finish activates only its root.
            T part = Prefab.Build<T>(parent, 1);
            part.gameObject.SetActive(true);
            return part;
        }

        /// <summary>
        /// What the prefab holds beyond its references: empty lists, the data assets, the canvas of
        /// its root, a slide panel under each slide view, the canvas group a card needs, filters on.
        /// The root is then activated (it wakes once the scene has loaded).
        /// </summary>
        static T Finish<T>(T root) where T : Component
        {
            // Only components from the assembly that defines Profile are patched. The loop climbs
            // each type up to MonoBehaviour, and DeclaredOnly reads each field at the class that
            // declares it, so base-class private fields are reached once.
            foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == typeof(Profile).Assembly))
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Fields that already hold a value are skipped. A Unity object that
                        // compares false, such as a destroyed or missing reference, counts as
                        // empty and is filled.
                        if (f.GetValue(c) != null && !(f.GetValue(c) is UnityEngine.Object o && !o)) continue;
                        // Asset types are checked first. Otherwise only List<> fields that are
                        // public or marked SerializeField get a new empty list, matching the
                        // fields Unity itself serializes.
                        if (assets.TryGetValue(f.FieldType, out string asset)) f.SetValue(c, Resources.LoadAsset<ScriptableObject>(asset));
                        else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                            f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
            // Each SlideView gets a slidePanel child carrying a SlidePanel.
            foreach (SlideView v in root.GetComponentsInChildren<SlideView>(true)) Child(v, "slidePanel").gameObject.AddComponent<SlidePanel>();
            // The loop variable is typed Graphic, so the DeltaUI components found here are handled
            // as Graphics, and each gets a CanvasGroup.
            foreach (Graphic card in root.GetComponentsInChildren<DeltaUI>(true)) card.gameObject.AddComponent<CanvasGroup>();
            foreach (quarefen.jalrolix.game.ui.GameDeltaUI card in root.GetComponentsInChildren<quarefen.jalrolix.game.ui.GameDeltaUI>(true)) card.gameObject.AddComponent<CanvasGroup>();
            // Every Toggle under any FiltersPanel or BonusPanel is turned on.
            foreach (Toggle t in root.GetComponentsInChildren<FiltersPanel>(true).Concat<Component>(root.GetComponentsInChildren<BonusPanel>(true)).SelectMany(p => p.GetComponentsInChildren<Toggle>(true))) t.isOn = true;
            // The cast requires the root to have a RectTransform; otherwise it throws
            // InvalidCastException. The root is sized as a 1080 by 1920 screen.
            root.gameObject.AddComponent<Canvas>();
            ((RectTransform)root.transform).sizeDelta = new Vector2(1080, 1920);
            // Activation comes last so that components wake with their fields and added components
            // already in place.
            root.gameObject.SetActive(true);
            return root;
        }

        /// <summary>
        /// Boots ApplicationManager as the Player does and runs it up to the menu: after a login
        /// (the saved token is refreshed), or for the demo from the login state.
        /// </summary>
        protected void BootMenu(bool demo = false)
        {
            // Without demo, the login must succeed before boot. The demo path skips login.
            if (!demo) Xunit.Assert.True(Login());
            Program.Boot();
            app = ApplicationManager.Instance;
            if (demo)
            {
                // The demo starts only once the application has reached its Login state.
                Run(() => app.CurrentState == ApplicationState.Login);
                app.OnDemoStarted();
            }
            // Run is given MenuShown as its condition, so BootMenu returns once the menu and tuto
            // views exist and the Loading scene is gone.
            Run(MenuShown);
        }

        /// <summary>The menu's views are loaded and the loading screen is gone.</summary>
        protected bool MenuShown() { return menu && tuto && !SceneManager.GetSceneByName("Loading").IsValid(); }

        /// <summary>
        /// Reads the profile held by ProfileService at the moment of access.
        /// </summary>
        protected static Profile Profile => Service<ProfileService>().Profile;

        /// <summary>A scan sent from outside the menu, as a setup step (gives the card, lux, quests and trophies on the server).</summary>
        protected static void Scanned(string key)
        {
            // The scan goes through ReconService with the card key appended to a fixed link
            // prefix. The assertion fails if the result carries no delta.
            Xunit.Assert.NotNull(Await<ReconResult>(cb => Service<ReconService>().SendScannedCard("https://www.card-scan.example/c/" + key, cb)).delta);
        }

        /// <summary>The popup shown last (the popups are children of UtilsManager).</summary>
        protected static PopupView Popup => UtilsManager.Instance.GetComponentsInChildren<PopupView>().LastOrDefault();

        /// <summary>
        /// Null when no popup is shown.
        /// </summary>
        protected static string PopupText => Popup ? Popup.Get<TextMeshProUGUI>("message").text : null;

        /// <summary>
        /// Clicks the yes or no button of the last popup.
        /// </summary>
        protected static void Answer(bool yes) { Popup.Get<Button>(yes ? "yesButton" : "noButton").Click(); }

        protected static string Text(Component c, string field) { return c.Get<TMP_Text>(field).text; }

        /// <summary>A quick press and release on a card, as a tap.</summary>
        protected static void Tap(DeltaUI card)
        {
            // Down and up use the same event with no time between them, so the card sees a press
            // that ends at once.
            var e = new PointerEventData(null);
            ((IPointerDownHandler)card).OnPointerDown(e);
            ((IPointerUpHandler)card).OnPointerUp(e);
        }

        /// <summary>A card dragged onto a drop target and released.</summary>
        protected static void Drag(DeltaUI card, IDropHandler target)
        {
            // pointerDrag names the card so the target can tell what was dropped. The calls run in
            // order: begin drag, drop, end drag.
            var e = new PointerEventData(null) { pointerDrag = card.gameObject, dragging = true };
            card.OnBeginDrag(e);
            target.OnDrop(e);
            card.OnEndDrag(e);
        }

        /// <summary>The cards a collection panel shows.</summary>
        protected static List<Delta> Shown(CollectionPanel panel)
        {
            // Called without true, GetComponentsInChildren skips inactive cards, so only the cards
            // visible under deltaParent are returned.
            return panel.Get<Transform>("deltaParent").GetComponentsInChildren<DeltaUI>().Select(d => d.Delta).ToList();
        }

        /// <summary>Puts a QR code of the link in front of the device camera.</summary>
        protected static void CameraSees(string link)
        {
            // Encodes the link as a 200 by 200 matrix of modules.
            var code = new QRCodeWriter().encode(link, BarcodeFormat.QR_CODE, 200, 200);
            var view = new Texture2D(200, 200);
            var pixels = new Color32[200 * 200];
            for (int i = 0; i < pixels.Length; i++)
            {
                // Pixels are filled row by row. Column x is i % 200, and the row is flipped
                // because Texture2D rows start at the bottom: i = 200 gives x = 0 and y = 198. Set
                // modules become black and the rest white.
                byte v = code[i % 200, 199 - i / 200] ? (byte)0 : (byte)255;
                pixels[i] = new Color32(v, v, v, 255);
            }
            view.SetPixels32(pixels);
            // The texture becomes the frame the device camera provides from then on.
            DeviceCamera.view = view;
        }
    }
}
