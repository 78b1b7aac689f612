/*
 * Builds the game's scenes in code and drives matches through them. Match dresses the objects
 * Prefab.Build makes (empty lists, CanvasGroup, Image, glows, prefab-marked templates) and
 * assembles each scene. Deck parses a compact text spec into three stacks, and Play and PlayLocal
 * advance simulated time and make the local player's move. GameScenes registers the builders with
 * SceneManager so GameAppState can load them, records mentor keys as it dismisses them, and
 * otherwise plays the local turn. The test classes run whole matches, the rules engine on its own
 * and the rules help panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.game;
using quarefen.jalrolix.game.rules;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.game.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.ui;
using quarefen.management.game;
using quarefen.VSS;
using quarefen.VSS.defaults;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the game's scenes hold, dressed as their prefabs would be, and the match helpers.</summary>
    public static class Match
    {
        /// <summary>
        /// Evaluated on every access, so nothing is cached from one test's engine to the next.
        /// </summary>
        public static Deltas Deltas => Resources.LoadAsset<Deltas>("deltas");

        /// <summary>
        /// The parts of a prefab Prefab.Build leaves out: lists deserialize empty, cards carry their
        /// CanvasGroup and databases, bonus markers and blinkers their Image, each stack one glow,
        /// templates are prefab assets.
        /// </summary>
        public static T Dress<T>(T root) where T : Component
        {
            // Includes inactive objects, since the builders activate roots only after dressing.
            foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                // Walks each component's type up its base chain until it reaches the engine's own
                // assembly, so fields declared in game base classes are reached too; DeclaredOnly
                // visits each field once per level.
                for (Type t = c.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null
                            && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null))
                            f.SetValue(c, Activator.CreateInstance(f.FieldType));
                // The switch runs after the list loop for the same component, so the lists it uses
                // below are already non-null; each component takes at most one case.
                switch (c)
                {
                    case GameDeltaUI _: case DeltaUI _:
                        // A CanvasGroup is added only when none exists yet.
                        if (!c.GetComponent<CanvasGroup>()) c.gameObject.AddComponent<CanvasGroup>();
                        c.Set("deltas", Deltas);
                        break;
                    case BonusStackUI _: case Blinker _:
                        if (!c.GetComponent<Image>()) c.gameObject.AddComponent<Image>();
                        break;
                    case StackUI s:
                        // Each stack gets one glow built under it, given the colour table and
                        // activated, then appended to its cardGlows list.
                        CardGlow glow = Prefab.Build<CardGlow>(s.transform);
                        glow.Set("colors", Resources.LoadAsset<HubyColors>("colors"));
                        glow.gameObject.SetActive(true);
                        s.Get<List<CardGlow>>("cardGlows").Add(glow);
                        break;
                    case GameFieldUI field:
                        // The card template in the field becomes a prefab asset, as the summary
                        // requires for templates.
                        field.Get<GameDeltaUI>("gameDeltaTemplate").gameObject.MarkAsPrefab();
                        break;
                    case UtilsManager utils:
                        utils.Get<PopupView>("PopupTemplate").gameObject.MarkAsPrefab();
                        break;
                    case DecksPanel decks:
                        decks.Get<DeckUI>("deckUITemplate").gameObject.MarkAsPrefab();
                        break;
                }
            }
            return root;
        }

        /// <summary>A view prefab: the script, a Canvas and the SlidePanel child it slides, hidden to the right at start.</summary>
        public static T View<T>(int depth = 2) where T : Component
        {
            // Slide runs before Dress, so the added SlidePanel is also walked by Dress; depth is
            // passed through to Prefab.Build.
            return Dress(Slide(Prefab.Build<T>(null, depth)));
        }

        static T Slide<T>(T view) where T : Component
        {
            view.gameObject.AddComponent<Canvas>();
            SlidePanel panel = new GameObject("SlidePanel").AddComponent<SlidePanel>();
            panel.transform.SetParent(view.transform, false);
            // The panel starts hidden to the right; RulesHelpTests reads this as x = 100 before
            // opening.
            panel.Set("hideOnAwake", true);
            panel.Set("hideOnAwakeSide", SlideHideDirection.Right);
            return view;
        }

        static T Active<T>(T c) where T : Component
        {
            // Each builder activates its root last, after its fields have been set.
            c.gameObject.SetActive(true);
            return c;
        }

        /// <summary>The UIUtils scene: UtilsManager with its popup template and the rules panel.</summary>
        public static UtilsManager UIUtils()
        {
            UtilsManager utils = Prefab.Build<UtilsManager>();
            // The rules view inside UtilsManager gets its own Canvas and hidden SlidePanel before
            // the whole tree is dressed and activated.
            Slide(utils.Get<RulesView>("rulesView"));
            return Active(Dress(utils));
        }

        public static MapView Map()
        {
            MapView map = View<MapView>();
            // Builds three boss buttons with indices 1 to 3 under the map, each with an Image and
            // a Button and activated; the boss-map test expects only the first two to be
            // interactable.
            map.Set("bosses", Enumerable.Range(1, 3).Select(i =>
            {
                BossButton boss = Prefab.Build<BossButton>(map.transform);
                boss.gameObject.AddComponent<Image>();
                boss.gameObject.AddComponent<Button>();
                boss.Set("bossIndex", i);
                return Active(boss);
            }).ToList());
            return Active(map);
        }

        public static SelectDeckView SelectDeck()
        {
            SelectDeckView view = View<SelectDeckView>();
            DeckPreviewPanel preview = view.Get<DecksPanel>("decksPanel").Get<DeckPreviewPanel>("deckPreviewPanel");
            // Each of the three preview stacks gets four cards, the same 3 × 4 layout Deck builds.
            foreach (string stack in new[] { "firstStack", "secondStack", "thirdStack" }) Cards(preview, stack, 4);
            return Active(view);
        }

        public static EndGameView EndGame()
        {
            // Built one level deep; the view gets twelve cards for its deck display and the trophy
            // table.
            EndGameView view = View<EndGameView>(1);
            Cards(view, "deltas", 12);
            view.Set("availableTrophies", Resources.LoadAsset<HubyTrophies>("trophies"));
            return Active(view);
        }

        public static TutoView Tuto()
        {
            // Unlike View, Dress is deferred: the CanvasGroup and one active Blinker are added
            // first, so that Dress then gives the blinker its Image.
            TutoView tuto = Slide(Prefab.Build<TutoView>());
            tuto.gameObject.AddComponent<CanvasGroup>();
            Prefab.Build<Blinker>(tuto.transform).gameObject.SetActive(true);
            tuto.Set("deltas", Deltas);
            return Active(Dress(tuto));
        }

        /// <summary>Steps the frame loop in tenths of a simulated second until the condition holds.</summary>
        public static void Play(Func<bool> condition, float maxSeconds = 1200f)
        {
            // The condition must hold within maxSeconds of 0.1 s steps, or the assert fails.
            Assert.True(FrameLoop.RunUntil(condition, maxSeconds, 0.1f, 120), "condition not reached");
        }

        public static List<DeltaUI> Cards(Component owner, string field, int count)
        {
            // Each card is built under the owner and dressed, then all are activated before the
            // list is stored in the named field.
            var cards = Enumerable.Range(0, count).Select(_ => Dress(Prefab.Build<DeltaUI>(owner.transform))).ToList();
            cards.ForEach(c => c.gameObject.SetActive(true));
            return owner.Set(field, cards);
        }

        public static GameUIManager GameUI()
        {
            // Not activated here; callers call SetActive(true) themselves.
            return Dress(Prefab.Build<GameUIManager>(null, 4));
        }

        /// <summary>
        /// A deck from fronts and backs, top card first: "1 4/12|...|..." (front/back, front 1 below);
        /// ids are idBase + 10 x stack + depth.
        /// </summary>
        public static Deck Deck(int idBase, string spec)
        {
            var deck = new Deck();
            string[] stacks = spec.Split('|');
            // Exactly three stacks are read, so a spec with fewer than two '|' makes stacks[s]
            // throw.
            for (int s = 0; s < 3; s++)
            {
                // Padding with " 1 1 1" fills a short stack with front 1, back 0, and tokens after
                // the fourth are ignored; for example "3 4/9" becomes 3, 4/9, 1, 1.
                string[] cards = (stacks[s] + " 1 1 1").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < 4; i++)
                {
                    int[] fb = cards[i].Split('/').Select(int.Parse).ToArray();
                    // A token without '/' gets back id 0. With idBase 200, "4/9" at s = 0, i = 1
                    // gets id 201, front 4 and back 9; Find yields null when no asset has the id.
                    deck.Stacks[s][i] = new Delta(idBase + 10 * s + i, Deltas.backs.Find(b => b.Id == (fb.Length > 1 ? fb[1] : 0)), Deltas.fronts.Find(f => f.Id == fb[0]), false);
                }
            }
            return deck;
        }

        /// <summary>
        /// Plays the local player's turn the way the event system delivers it: drags the first card
        /// that may attack onto its first target.
        /// </summary>
        public static void PlayLocal(GameUIManager ui)
        {
            // The first player's field is the local side; when its deltas dictionary is absent,
            // ?.Values gives null and no move is made.
            var cards = ui.Get<GameFieldUI>("firstPlayerGameField").Get<Dictionary<int, GameDeltaUI>>("deltas")?.Values;
            if (cards == null) return;
            // Takes the first card whose attackInteraction flag is set; when there is none, this
            // step makes no move.
            GameDeltaUI attacker = cards.FirstOrDefault(c => c.Get<bool>("attackInteraction"));
            if (attacker != null)
            {
                // The target is the first id in the attacker's attackTargets set, looked up on the
                // opponent's field.
                GameDeltaUI target = ui.Get<GameFieldUI>("secondPlayerGameField").GetDelta(attacker.Get<HashSet<int>>("attackTargets").First());
                // Begin and end drag are called directly, and the end event lists the target as
                // hovered so the drop lands on it.
                attacker.OnBeginDrag(new PointerEventData(null));
                attacker.OnEndDrag(new PointerEventData(null) { hovered = { target.gameObject } });
            }
        }
    }

    /// <summary>The game's scenes as GameAppState loads them, and the game state object.</summary>
    public class GameScenes
    {
        /// <summary>
        /// Set by the scene builders when SceneManager loads each scene; each stays null until
        /// then.
        /// </summary>
        public MapView map;
        public SelectDeckView decks;
        public GameUIManager ui;
        public TutoView tuto;
        public GameAppState state;
        /// <summary>The keys of the mentor texts, in the order the player dismissed them.</summary>
        public readonly List<string> mentor = new List<string>();

        public GameScenes()
        {
            // Each builder runs when its named scene loads; UIUtils and GameUI also add a Camera.
            SceneManager.SetSceneBuilder("UIUtils", s => { Match.UIUtils(); new GameObject("Camera").AddComponent<Camera>(); });
            SceneManager.SetSceneBuilder("Map", s => map = Match.Map());
            SceneManager.SetSceneBuilder("SelectDeck", s => decks = Match.SelectDeck());
            SceneManager.SetSceneBuilder("EndGame", s => Match.EndGame());
            SceneManager.SetSceneBuilder("GameUI", s => { ui = Match.GameUI(); ui.gameObject.SetActive(true); new GameObject("Camera").AddComponent<Camera>(); });
            SceneManager.SetSceneBuilder("Tuto", s => tuto = Match.Tuto());
        }

        /// <summary>The game scene's object with no ApplicationManager: it loads the game on its own.</summary>
        public GameAppState Start()
        {
            state = Prefab.Build<GameAppState>();
            state.gameObject.AddComponent<ApplicationCloseHandler>();
            state.Set("deltas", Resources.LoadAsset<Deltas>("deltas"));
            // Pairs each scene field of GameAppState with the scene name the builders are
            // registered under.
            state.SetScenes(("uiUtilsScene", "UIUtils"), ("mapScene", "Map"), ("selectDeckScene", "SelectDeck"), ("gameGraphicScene", "GameGraphic"), ("gameUIScene", "GameUI"), ("EndGameScene", "EndGame"), ("tutoScene", "Tuto"));
            // Activated only after the deltas and scene names are set.
            state.gameObject.SetActive(true);
            return state;
        }

        /// <summary>
        /// Read through the state's fields on each access, so they follow the current game.
        /// </summary>
        public GameManager Manager => state.Get<GameManager>("gameManager");
        public GameData Game => Manager.Get<GameData>("game");

        /// <summary>Dismisses the mentor once it may be closed, and plays the local player's part.</summary>
        public void Step()
        {
            Button next = tuto ? tuto.Get<Button>("nextButton") : null;
            // The mentor is dismissed only when the tuto exists, may close and its next button has
            // listeners; otherwise the local player moves.
            if (next && tuto.Get<bool>("canClose") && next.onClick.Get<List<UnityAction>>("listeners").Count > 0)
            {
                string text = tuto.Get<TextMeshProUGUI>("tutoText").text;
                // Maps the shown text back to its key by reverse lookup; if two keys shared a
                // text, the first key found would be recorded.
                mentor.Add(TextGetterService.texts.First(t => t.Value == text).Key);
                next.Click();
            }
            else if (ui)
                Match.PlayLocal(ui);
        }

        /// <summary>
        /// Each frame checks the condition first and takes one Step until it holds, so mentor
        /// dismissals and local moves keep the match going while the test waits.
        /// </summary>
        public void Play(Func<bool> condition) { Match.Play(() => { if (condition()) return true; Step(); return false; }); }
    }

    public class MatchTests : ServerTest
    {
        [Fact]
        public void Two_AI_players_play_a_whole_match_to_GameOver()
        {
            // Seeds Unity's random generator so that the toss and the match repeat; the assert
            // below expects player 1 to start.
            UnityEngine.Random.InitState(5);
            GameUIManager ui = Match.GameUI();
            ui.gameObject.SetActive(true);
            GameManager manager = Prefab.Build<GameManager>();
            manager.gameObject.SetActive(true);

            bool over = false;
            bool? result = null;
            manager.Init(ui, null);
            // Fixed decks for both players; the callback stores the result and sets the flag that
            // ends the later wait.
            manager.CreateGame(
                new PlayerSettings { id = 0, deck = Match.Deck(100, "1/5 2/12 3/11 4|5/10 6/9 7/2 8/17|9/8 10/6 11/4 12/3") },
                new PlayerSettings { id = 1, deck = Match.Deck(200, "14/1 13/7 15/12 16|18/16 17/11 19/10 20/9|22/3 21/14 23/8 24/15") },
                won => { result = won; over = true; });
            manager.StartGame();

            // The boss starts (seeded toss); while the colour is resolved each side glows with its own top cards' colours.
            Match.Play(() => ui.Get<PopupView>("gamePopup").gameObject.activeSelf);
            FrameLoop.RunFor(1);
            GameData game = manager.Get<GameData>("game");
            Assert.Equal(1, game.currentPlayerId);
            var colors = Resources.LoadAsset<HubyColors>("colors");
            // Colours are compared as two-decimal strings, so small float differences do not fail
            // the test.
            Func<Color, string> rgb = c => $"{c.r:0.00} {c.g:0.00} {c.b:0.00}";
            var sides = new[] { (ui.Get<GameFieldUI>("firstPlayerGameField"), game.firstPlayer), (ui.Get<GameFieldUI>("secondPlayerGameField"), game.secondPlayer) };
            // For each side and each stack, the first glow's colour must equal the table colour of
            // that stack's top front.
            foreach (var (field, player) in sides)
                foreach (DeltaStack s in Enum.GetValues<DeltaStack>())
                    Assert.Equal(rgb(colors[player[s].delta.Front.Color]), rgb(field.GetStack(s).Get<List<CardGlow>>("cardGlows")[0].Get<Image>("glowImage").color));

            Match.Play(() => over);
            Assert.Equal(GameState.GameOver, game.currentState);
            // Null when both sides have two empty stacks, otherwise true exactly when player one
            // has fewer than two empty stacks.
            bool? expected = game.firstPlayer.HasTwoStacksEmpty && game.secondPlayer.HasTwoStacksEmpty ? null : !game.firstPlayer.HasTwoStacksEmpty;
            Assert.Equal(expected, result);
            foreach (var (field, player) in sides)                                // revived cards have left the graveyards
            {
                // Both id lists are sorted, so the UI graveyard must hold the model's cards in any
                // order; the counter shows the model's count.
                Assert.Equal(player.graveyard.Select(d => d.delta.Id).OrderBy(i => i), field.Graveyard.Get<List<GameDeltaUI>>("deltas").Select(d => d.Delta.Id).OrderBy(i => i));
                Assert.Equal(player.graveyard.Count.ToString(), field.Graveyard.Get<TextMeshProUGUI>("graveCounter").text);
            }
            Assert.Empty(exceptions);
        }

        /// <summary>
        /// Top card of each stack, in stack order, mapped through id.
        /// </summary>
        static int[] Tops(PlayerData player, Func<Delta, int> id) { return player.stacks.Select(s => id(s.Peek().delta)).ToArray(); }

        [Fact]
        public void The_boss_map_opens_the_bosses_reached_and_the_match_starts_with_the_boss_deck_and_the_chosen_deck()
        {
            LoadProfile();
            // Beating boss 1 through the service first makes boss 2 reachable; the
            // completed-tutorial flag is then set.
            Assert.True(Await<bool, Trophy>(cb => Service<BossService>().SendBossBeaten(cb, 1)).Item1);   // boss 2 reached
            PlayerPrefs.SetInt(GameTutoKeys.COMPLETED_GAME_TUTO, 1);
            var scenes = new GameScenes();
            scenes.Start();
            // Dismisses mentor texts until the map explanation has been dismissed.
            scenes.Play(() => scenes.mentor.Contains(GameTutoKeys.MAP_EXPLAINATION));
            var bosses = scenes.map.Get<List<BossButton>>("bosses").Select(b => b.GetComponent<Button>()).ToList();
            Assert.Equal(new[] { true, true, false }, bosses.Select(b => b.interactable));

            // The locked third boss leaves bossData null; the second boss loads a deck whose top
            // fronts are 28, 38 and 44.
            bosses[2].Click();
            FrameLoop.RunFor(1);
            Assert.Null(scenes.state.Get<BossData>("bossData"));
            bosses[1].Click();
            scenes.Play(() => scenes.mentor.Contains(GameTutoKeys.DECK_GAME_SELECTION));
            Assert.Equal(new[] { 28, 38, 44 }, scenes.state.Get<BossData>("bossData").deck.Stacks.Select(s => s[0].Front.Id));

            // Selects the profile deck named Premier deck through its click handler, then
            // confirms; player one's tops come from it and player two's from the boss deck.
            scenes.decks.GetComponentsInChildren<DeckUI>().Single(d => d.Get<Deck>("deck").name == "Premier deck").OnPointerClick(null);
            scenes.decks.Get<Button>("deckSelected").Click();
            scenes.Play(() => scenes.Manager.CurrentState == quarefen.jalrolix.game.core.GameManagerState.Attack);
            Assert.Equal(new[] { 101, 105, 109 }, Tops(scenes.Game.firstPlayer, d => d.Id));
            Assert.Equal(new[] { 28, 38, 44 }, Tops(scenes.Game.secondPlayer, d => d.Front.Id));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_tutorial_match_lets_player_one_start_shows_the_mentor_texts_in_order_and_stores_the_flag()
        {
            LoadProfile();
            var scenes = new GameScenes();
            scenes.Start();
            // With the completion flag unset, the tutorial match is played to game over against
            // the tutorial AI.
            scenes.Play(() => scenes.Manager.CurrentState == quarefen.jalrolix.game.core.GameManagerState.GameOver);
            Assert.IsType<AITutoPlayerManager>(scenes.Manager.Get<AbstractPlayerManager>("secondPlayer"));
            // player 1 attacks first: its texts come before the opponent's turn text
            Assert.Equal(new[] { "WelcomeGame", "BattleExplaination", "WinCondition", "DeltaFrontZoom", "DeltaColor", "DeltaAttack", "DeltaBack",
                "TossExplaination", "ColorDefinition", "ColorResolution", "FirstAttack", "AttackManipulation" }, scenes.mentor.Take(12));
            Assert.Equal(GameTutoKeys.TUTO_COMPLETE, scenes.mentor.Last());
            Assert.Equal(1, PlayerPrefs.GetInt(GameTutoKeys.COMPLETED_GAME_TUTO));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_end_of_a_won_match_reports_the_boss_beaten_and_shows_the_trophy_and_a_lost_one_reports_nothing()
        {
            LoadProfile();
            Match.UIUtils();
            EndGameView view = Match.EndGame();
            Deck deck = Match.Deck(100, "1|4|7");
            // Victory for boss 1: Show starts the end screen and Play waits until the loader is
            // hidden.
            view.Prepare(new BattleData { bossId = 1, isVictory = true, playerDeck = deck });
            view.Show(_ => { }, () => { });
            Match.Play(() => !view.Get<GameObject>("loader").activeSelf);
            Assert.Equal("Victoire !", view.Get<TextMeshProUGUI>("resultText").text);
            Assert.True(view.Get<GameObject>("trophyParent").activeSelf);
            Assert.Equal("NOUVEAU TROPHÉE :\nTu as battu le premier boss.", view.Get<TextMeshProUGUI>("trophyDescription").text);
            Assert.Equal(2, Await<int>(cb => Service<BossService>().GetProgression(cb)));

            // A defeat needs no Show: Prepare alone sets the texts, keeps the loader and trophy
            // hidden, and leaves the progression at 2.
            view.Prepare(new BattleData { bossId = 2, isVictory = false, playerDeck = deck });
            Assert.Equal("Défaite", view.Get<TextMeshProUGUI>("resultText").text);
            Assert.False(view.Get<GameObject>("loader").activeSelf);
            Assert.False(view.Get<GameObject>("trophyParent").activeSelf);
            Assert.True(view.Get<GameObject>("deckParent").activeSelf);                   // the deck shows in place of a trophy
            Assert.Equal("Deck vaincu", view.Get<TextMeshProUGUI>("deckTitle").text);
            Assert.Equal(2, Await<int>(cb => Service<BossService>().GetProgression(cb)));
            Assert.Empty(exceptions);
        }
    }
}

namespace Game.Tests
{
    using static DeltaStack;

    /// <summary>
    /// Drives RulesEngine directly with events on GameData, with no UI except in the AI test; decks
    /// come from Match.Deck specs.
    /// </summary>
    public class RulesEngineTests : EngineTest
    {
        /// <summary>
        /// Recreated by each Setup; the helpers use the latest instance.
        /// </summary>
        RulesEngine rules;

        /// <summary>Player 0 (ids 100..) against player 1 (ids 200..), player 0 starting.</summary>
        GameData Setup(string first, string second)
        {
            rules = new GameObject("rules").AddComponent<RulesEngine>();
            GameData game = rules.CreateGame(new PlayerSettings { id = 0, deck = Match.Deck(100, first) }, new PlayerSettings { id = 1, deck = Match.Deck(200, second) });
            // forcePlayer1First makes player 0 start, so the colour rules are checked with a known
            // starter; the setup event must be accepted.
            Assert.True(rules.ProcessEvent(new SetupGameEvent { forcePlayer1First = true }, ref game, out _));
            return game;
        }

        /// <summary>
        /// Returns whether the engine accepted the attack; refused attacks are tested through this
        /// overload.
        /// </summary>
        bool Attack(ref GameData game, int player, DeltaStack from, DeltaStack to, out RulesEngine.AttackData data)
        {
            return rules.ProcessEvent(new AttackEvent { playerId = player, attackerStack = from, defenserStack = to }, ref game, out data);
        }

        /// <summary>
        /// Asserts that the attack is accepted and returns its fight data.
        /// </summary>
        RulesEngine.AttackData Attack(ref GameData game, int player, DeltaStack from, DeltaStack to)
        {
            Assert.True(Attack(ref game, player, from, to, out var data));
            return data;
        }

        /// <summary>
        /// Attack value of a player's top card on a stack under the current colour.
        /// </summary>
        int Value(GameData game, int player, DeltaStack stack) { return rules.GetAttackValue(game[player][stack], game.currentColor); }

        [Fact]
        public void The_colour_is_the_strict_majority_the_colour_absent_from_a_3_3_tie_or_the_non_starting_players_choice()
        {
            // The six top cards decide the colour, and a strict majority wins.
            Assert.Equal(DeltaColor.Blue, Setup("1|4|2", "7|5|3").currentColor);   // 3 blue, 2 red, 1 yellow
            GameData game = Setup("1|4|7", "2|5|8");                              // 3 blue, 3 red
            Assert.Equal(DeltaColor.Yellow, game.currentColor);
            Assert.Equal(GameState.Attack, game.currentState);

            // Two of each colour leaves the colour pending until player 1, the non-starting
            // player, picks once; play then passes to player 0.
            game = Setup("1|2|3", "4|5|6");                                       // 2-2-2
            Assert.Equal(GameState.WaitColorSelectionInput, game.currentState);
            Assert.Equal(DeltaColor.None, game.currentColor);
            // While the colour is pending, attacks are refused.
            Assert.False(Attack(ref game, 0, LeftStack, LeftStack, out _));
            Assert.False(rules.ProcessEvent(new SelectColorEvent { playerId = 0, newColor = DeltaColor.Red }, ref game));
            Assert.True(rules.ProcessEvent(new SelectColorEvent { playerId = 1, newColor = DeltaColor.Red }, ref game));
            Assert.Equal(DeltaColor.Red, game.currentColor);
            Assert.Equal(GameState.Attack, game.currentState);
            Assert.Equal(0, game.currentPlayerId);
            Assert.False(rules.ProcessEvent(new SelectColorEvent { playerId = 1, newColor = DeltaColor.Blue }, ref game));
        }

        [Fact]
        public void Cards_attack_the_same_stack_unless_AtqAny_or_AtqedByAny_lifts_it()
        {
            GameData game = Setup("1|4|7", "3 4/9|2|10");                          // blue; player 1's second left card: AtqAny
            // Targets are keyed by attacker id: 100 may hit only 200, and 110 only 210, each on
            // its own stack.
            Assert.Equal(new[] { 200 }, rules.GetAttackOptions(0, game).targetsForAttacker[100]);
            Assert.Equal(new[] { 210 }, rules.GetAttackOptions(0, game).targetsForAttacker[110]);
            // Player 1 has no options on player 0's turn.
            Assert.Empty(rules.GetAttackOptions(1, game).targetsForAttacker);
            Assert.False(Attack(ref game, 1, LeftStack, LeftStack, out _));         // not its turn
            Assert.False(Attack(ref game, 0, LeftStack, MiddleStack, out _));       // another stack
            Assert.Empty(game.secondPlayer.graveyard);

            // Killing 200 reveals 201 (front 4, back 9), whose AtqAny lets it target all three of
            // player 0's tops.
            Attack(ref game, 0, LeftStack, LeftStack);                            // 4 beats 1, AtqAny shows
            Assert.Equal(1, game.currentPlayerId);
            Assert.Equal(new[] { 100, 110, 120 }, rules.GetAttackOptions(1, game).targetsForAttacker[201].OrderBy(i => i));
            Assert.Equal(new[] { 110 }, rules.GetAttackOptions(1, game).targetsForAttacker[210]);
            Assert.True(Attack(ref game, 1, LeftStack, RightStack, out _));

            // AtqedByAny on 221 opens player 0's killing card 110 to every attacker: 200 gets 100
            // and 110, and 220 gets 110 and 120, while left to right stays refused.
            game = Setup("1|4|7", "3|2 4/8|10");                                   // player 1's second middle card: AtqedByAny
            Attack(ref game, 0, MiddleStack, MiddleStack);                        // 5 beats 2: player 0's middle card is open to all
            var options = rules.GetAttackOptions(1, game).targetsForAttacker;
            Assert.Equal(new[] { 100, 110 }, options[200].OrderBy(i => i));
            Assert.Equal(new[] { 110, 120 }, options[220].OrderBy(i => i));
            Assert.False(Attack(ref game, 1, LeftStack, RightStack, out _));
            Assert.True(Attack(ref game, 1, RightStack, MiddleStack, out _));
        }

        [Fact]
        public void Fights_count_the_round_colour_and_plus_bonuses_and_the_player_who_lost_a_card_attacks_next()
        {
            GameData game = Setup("1|4|7", "13 5/3|2 17/4|6 16/4");                // blue
            // The draw kills both left tops, so each graveyard holds one card.
            var draw = Attack(ref game, 0, LeftStack, LeftStack);                 // 4 against 4: both die
            Assert.Equal(RulesEngine.FightResult.Draw, draw.fightResult);
            Assert.Single(game.firstPlayer.graveyard);
            Assert.Single(game.secondPlayer.graveyard);
            Assert.Equal(1, game.currentPlayerId);                                // the defender died last
            Assert.Equal(3 + 4, Value(game, 1, LeftStack));                       // AtqPlus +4

            // Player 1's boosted card wins, and player 0, having lost a card, attacks next; the
            // bonus no longer counts after that kill.
            Assert.Equal(RulesEngine.FightResult.Attack, Attack(ref game, 1, LeftStack, LeftStack).fightResult);
            Assert.Equal(0, game.currentPlayerId);
            Assert.Equal(3, Value(game, 1, LeftStack));                           // bonuses end at the next kill

            Attack(ref game, 0, MiddleStack, MiddleStack);                        // 5 beats 2: a red card with AtqPlusColor shows
            Assert.Equal(3, Value(game, 1, MiddleStack));
            // Defense: the defender survives and the attacker's card dies, so player 1 keeps the
            // turn.
            Assert.Equal(RulesEngine.FightResult.Defense, Attack(ref game, 1, MiddleStack, MiddleStack).fightResult);
            Assert.Equal(1, game.currentPlayerId);                                // the attacker lost a card: it attacks again

            Attack(ref game, 1, RightStack, RightStack);                          // 2 loses to 4: a blue card with AtqPlusColor shows
            // Player 1's new right top has an AtqPlusColor back worth 5 + 2 under blue; setting
            // the colour to red directly drops it to 0.
            Assert.Equal(5 + 2, Value(game, 1, RightStack));
            game.currentColor = DeltaColor.Red;
            Assert.Equal(0, Value(game, 1, RightStack));
        }

        [Fact]
        public void Each_bonus_acts_once_when_its_card_shows()
        {
            GameData game = Setup("1|4 5/10|7", "3 6/6|2|4");                      // blue
            // Killing 200 reveals a back that turns the colour red.
            Attack(ref game, 0, LeftStack, LeftStack);                            // ChangeColor red shows
            Assert.Equal(DeltaColor.Red, game.currentColor);
            var any = Attack(ref game, 1, MiddleStack, MiddleStack);              // red 3 beats 0: AnyColor shows for player 0
            Assert.Equal(Bonus.AnyColor, any.resolvedBonuses.Single().resolvedBonus.bonus);
            // The game waits for player 0's AnyColor choice; attacks are refused until the pick,
            // and a second pick is refused after it.
            Assert.Equal(GameState.WaitAnyColorBonusInput, game.currentState);
            Assert.Equal(0, game.currentPlayerId);
            Assert.False(Attack(ref game, 0, LeftStack, LeftStack, out _));
            Assert.True(rules.ProcessEvent(new BonusSelectColorEvent { playerId = 0, newColor = DeltaColor.Yellow }, ref game));
            Assert.Equal(DeltaColor.Yellow, game.currentColor);
            Assert.Equal(GameState.Attack, game.currentState);
            Assert.False(rules.ProcessEvent(new BonusSelectColorEvent { playerId = 0, newColor = DeltaColor.Blue }, ref game));

            game = Setup("1 2/12|4|7", "3 5/12 8/11|4|7");                         // blue; bombs on both left stacks, then Revive
            // One attack resolves the chain of both bombs and then Revive; player 0 loses 100,
            // player 1 loses 200 and 201, and the game waits for player 1.
            var chain = Attack(ref game, 0, LeftStack, LeftStack);
            Assert.Equal(new[] { Bonus.Bomb, Bonus.Bomb, Bonus.Revive }, chain.resolvedBonuses.Select(b => b.resolvedBonus.bonus));
            Assert.Equal(new[] { 100 }, game.firstPlayer.graveyard.Select(d => d.delta.Id));
            Assert.Equal(new[] { 200, 201 }, game.secondPlayer.graveyard.Select(d => d.delta.Id));
            Assert.Equal(101, game.firstPlayer[LeftStack].delta.Id);
            Assert.Equal(GameState.WaitReviveBonusInput, game.currentState);
            Assert.Equal(1, game.currentPlayerId);

            // Only player 1 may revive, and only from its own graveyard, so 100 is refused for
            // both players.
            Assert.False(rules.ProcessEvent(new BonusReviveDeltaEvent { playerId = 0, deltaId = 100, targetStack = LeftStack }, ref game));
            Assert.False(rules.ProcessEvent(new BonusReviveDeltaEvent { playerId = 1, deltaId = 100, targetStack = LeftStack }, ref game));
            Assert.True(rules.ProcessEvent(new BonusReviveDeltaEvent { playerId = 1, deltaId = 200, targetStack = LeftStack }, ref game));
            Assert.Equal(200, game.secondPlayer[LeftStack].delta.Id);
            Assert.Equal(new[] { 201 }, game.secondPlayer.graveyard.Select(d => d.delta.Id));
            Assert.Equal(GameState.Attack, game.currentState);
            Assert.Equal(1, game.currentPlayerId);

            // A Revive card showing a second time resolves nothing, and the game stays in Attack.
            var again = Attack(ref game, 1, LeftStack, LeftStack);                // 1 loses to 2: the Revive card shows again
            Assert.Equal(202, game.secondPlayer[LeftStack].delta.Id);
            Assert.Empty(again.resolvedBonuses);
            Assert.Equal(GameState.Attack, game.currentState);
        }

        [Fact]
        public void A_player_with_two_empty_stacks_loses()
        {
            GameData game = Setup("1|4|7", "3|2|10");
            // Stacks are cut by hand: left cleared and middle reduced to one card, so that killing
            // the last middle card leaves two empty stacks.
            game.secondPlayer.LeftStack.Clear();
            while (game.secondPlayer.MiddleStack.Count > 1) game.secondPlayer.MiddleStack.Pop();
            Attack(ref game, 0, MiddleStack, MiddleStack);
            Assert.Equal(GameState.GameOver, game.currentState);
            Assert.Equal(0, game.currentPlayerId);
            Assert.True(game.secondPlayer.HasTwoStacksEmpty);
            Assert.False(Attack(ref game, 0, RightStack, RightStack, out _));

            // Both sides are cut the same way and their middle tops are both front 4, so the draw
            // empties both.
            game = Setup("1|4|7", "3|4|10");                                        // a draw can empty both sides
            foreach (PlayerData player in new[] { game.firstPlayer, game.secondPlayer })
            {
                player.LeftStack.Clear();
                while (player.MiddleStack.Count > 1) player.MiddleStack.Pop();
            }
            Attack(ref game, 0, MiddleStack, MiddleStack);
            Assert.Equal(GameState.GameOver, game.currentState);
            Assert.True(game.firstPlayer.HasTwoStacksEmpty && game.secondPlayer.HasTwoStacksEmpty);
        }

        [Fact]
        public void The_AI_plays_its_best_scored_attack()
        {
            GameData game = Setup("1|4|7", "3|10|10");                              // blue
            // Player 0 keeps only its middle stack and one right card, so that the right attack
            // ends the game.
            game.firstPlayer.LeftStack.Clear();
            while (game.firstPlayer.RightStack.Count > 1) game.firstPlayer.RightStack.Pop();
            game.currentPlayerId = 1;                                             // middle and right both win; right ends the game
            GameUIManager ui = Match.GameUI();
            ui.gameObject.SetActive(true);
            // The AI gets a UI initialised with the same decks.
            ui.Init(new PlayerSettings { id = 0, deck = Match.Deck(100, "1|4|7") }, new PlayerSettings { id = 1, deck = Match.Deck(200, "3|10|10") });
            AIPlayerManager ai = new GameObject("ai").AddComponent<AIPlayerManager>();
            ai.Init(1, ui, game, rules);
            AttackEvent chosen = null;
            // The choice comes back through the callback, possibly on a later frame, so Run waits
            // for it.
            ai.Attack(e => chosen = e);
            Run(() => chosen != null);
            Assert.Equal((RightStack, RightStack), (chosen.attackerStack, chosen.defenserStack));
            Assert.Empty(exceptions);
        }
    }
}

namespace Game.Tests
{
    /// <summary>
    /// Checks that the bonus help button slides the rules panel of the UIUtils scene from x = 100
    /// to 0 and that its close button slides it back.
    /// </summary>
    public class RulesHelpTests : EngineTest
    {
        [Fact]
        public void The_bonus_help_button_opens_the_rules_of_the_UIUtils_scene_and_their_close_button_hides_them()
        {
            SceneManager.SetSceneBuilder("UIUtils", s => Match.UIUtils());
            // Loads UIUtils through its builder; half a second of frames passes before
            // UtilsManager.Instance is read.
            SceneManager.LoadScene("UIUtils", LoadSceneMode.Additive);
            GameObject help = new GameObject("BonusHelp", typeof(Button), typeof(BonusHelpButton));
            FrameLoop.RunFor(0.5f);
            RulesView rules = UtilsManager.Instance.Get<RulesView>("rulesView");
            Transform panel = rules.GetComponentInChildren<SlidePanel>().transform;
            Assert.Equal(100f, panel.localPosition.x);                            // hidden to the right, a canvas width away

            help.GetComponent<Button>().Click();
            FrameLoop.RunFor(1);
            Assert.Equal(0f, panel.localPosition.x);
            rules.Get<Button>("closeButton").Click();
            FrameLoop.RunFor(1);
            Assert.Equal(100f, panel.localPosition.x);
            Assert.Empty(exceptions);
        }
    }
}
