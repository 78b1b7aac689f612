using System.Collections.Generic;
using System.Linq;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.main.ui;
using quarefen.jalrolix.services;
using quarefen.management.game;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : MenuTest
    {
        static float X(SlideView view) { return view.GetComponentInChildren<SlidePanel>(true).transform.localPosition.x; }

        [Fact]
        public void The_menu_shows_the_profile_and_new_trophies_runs_the_mentor_tour_and_slides_its_sections()
        {
            Login();
            Scanned("scan-001");
            LoadProfile(demo: true);
            new GameObject("handler").AddComponent<ApplicationCloseHandler>();
            SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
            Run(() => tuto && Text(tuto, "tutoText") == Service<TextGetterService>().GetText("profileKey1"));
            BootMenu();

            Assert.Equal("Vous avez 2 nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !", PopupText);
            var user = play.Get<UserSpaceSetter>("userSpace");
            Assert.Equal(new[] { "player1", "Niv. 3", "5<sup>ème</sup>" }, new[] { Text(user, "username"), Text(user, "level"), Text(user, "rank") });
            var top = play.Get<TopBarSetter>("topBar");
            Assert.Equal("1400", Text(top, "luxText"));
            Assert.Equal(0.54f, top.Get<Image>("batteryFillerContour").fillAmount, 3);
            Assert.Equal(0.4f, play.Get<Image>("storyFiller").fillAmount, 3);

            var said = new List<string>();
            for (int i = 0; i < 5; i++)
            {
                FrameLoop.RunFor(1f);
                said.Add(Text(tuto, "tutoText"));
                tuto.Get<Button>("nextButton").Click();
            }
            FrameLoop.RunFor(1f);
            Assert.Equal(Enumerable.Range(1, 5).Select(i => Service<TextGetterService>().GetText("profileKey" + i)), said);
            Assert.True(PlayerPrefs.HasKey(MenuTextKeys.profileKey1));

            var views = new SlideView[] { deltas, recon, play, quests, shop };
            sections.Get<SectionButton>("questsButton").GetComponent<Button>().Click();
            FrameLoop.RunFor(1f);
            Assert.Equal(new[] { -1080f, -1080f, -1080f, 0f, 1080f }, views.Select(X));
            sections.Get<SectionButton>("deltaButton").GetComponent<Button>().Click();
            FrameLoop.RunFor(1f);
            Assert.Equal(new[] { 0f, 1080f, 1080f, 1080f, 1080f }, views.Select(X));
            Assert.Empty(exceptions);
        }

        static string[] Rows(Transform parent)
        {
            FrameLoop.Step();
            return parent.GetComponentsInChildren<LeaderboardRow>().Select(r => Text(r, "rankText") + " " + Text(r, "playerName")).ToArray();
        }

        [Fact]
        public void The_leaderboards_show_the_global_and_clan_tops_around_the_player_and_find_players_by_name()
        {
            BootMenu();
            play.Get<Button>("leaderboardButton").Click();
            leaderboard.Get<Toggle>("clanToggle").Click();
            leaderboard.Get<Toggle>("allToggle").Click();
            Run(() => !leaderboard.Get<GameObject>("loader").activeSelf);
            Transform board = leaderboard.Get<Transform>("leaderboardParent");
            Transform around = leaderboard.Get<HandleAround>("aroundHandler").transform;
            Assert.Equal(new[] { "1 Gaelle", "2 Chloe", "3 Aurore", "4 Bastien", "5 player1", "6 Emma", "7 Dylan", "8 Farid", "9 Hugo" }, Rows(board));
            Assert.Equal(new[] { "4 Bastien", "5 player1", "6 Emma" }, Rows(around));

            leaderboard.Get<Toggle>("clanToggle").Click();
            Assert.Equal(new[] { "1 Aurore", "2 player1", "3 Farid" }, Rows(board));
            Assert.Equal(new[] { "1 Aurore", "2 player1", "3 Farid" }, Rows(around));

            leaderboard.Get<Toggle>("circlesToggle").Click();
            Assert.Empty(Rows(board));
            Assert.Equal(new[] { "5 player1" }, Rows(around));

            leaderboard.Get<TMPro.TMP_InputField>("searchField").text = "EM";
            leaderboard.Get<Button>("searchButton").Click();
            Run(() => !leaderboard.Get<GameObject>("loader").activeSelf);
            Assert.Equal(new[] { "6 Emma" }, Rows(board));
            Assert.False(around.gameObject.activeSelf);
            Assert.False(leaderboard.Get<Toggle>("allToggle").isOn);

            Assert.True(Login("Gaelle"));
            leaderboard.Get<Toggle>("allToggle").Click();
            Leaderboards head = Await<Leaderboards>(Service<LeaderboardService>().GetLeaderboards);
            leaderboard.Get<HandleAround>("aroundHandler").UpdateAround(head.global.around);
            Assert.Equal(new[] { "1 Gaelle", "2 Chloe" }, Rows(around));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_stories_are_listed_with_their_dates_and_pictures()
        {
            BootMenu();
            play.Get<Button>("storyButton").Click();
            Run(() => !story.Get<GameObject>("headLoader").activeSelf);
            Assert.Equal("40%", Text(story, "percentageText"));
            Assert.Equal("Nouvelle saison", Text(story, "headTitle"));
            Assert.NotNull(story.Get<Image>("headImage").sprite);
            ActuRowManager[] rows = story.Get<Transform>("actuParent").GetComponentsInChildren<ActuRowManager>();
            Run(() => rows.All(r => r.Get<Image>("actuImg").sprite));
            Assert.Equal(new[] { "Tournoi des clans posté le 20/02/24", "Cartes rares posté le 10/02/24" }, rows.Select(r => Text(r, "actuHeader") + " " + Text(r, "postedOn")));
            Assert.Empty(exceptions);
        }

        [Fact]
        public void Logging_out_deletes_the_token_file_and_opens_login()
        {
            BootMenu();
            string token = System.IO.Path.Combine(dataPath, typeof(quarefen.jalrolix.services.models.REST_Token).FullName + ".ff");
            Assert.True(System.IO.File.Exists(token));
            play.Get<Button>("settingsButton").Click();
            Assert.Equal("Identifiant de tournoi : T-0001", Text(settings, "tournamentText"));
            settings.Get<Button>("logoutButton").Click();
            Run(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Login").isLoaded);
            Assert.False(System.IO.File.Exists(token));
            Assert.Equal(quarefen.jalrolix.ApplicationState.Login, app.CurrentState);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void Replaying_the_tutorial_clears_its_flag_and_opens_the_game()
        {
            PlayerPrefs.SetInt(quarefen.jalrolix.ui.GameTutoKeys.COMPLETED_GAME_TUTO, 1);
            BootMenu();
            play.Get<Button>("settingsButton").Click();
            settings.Get<Button>("tutoButton").Click();
            Assert.False(PlayerPrefs.HasKey(quarefen.jalrolix.ui.GameTutoKeys.COMPLETED_GAME_TUTO));
            Run(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Game").isLoaded);
            Assert.Equal(quarefen.jalrolix.ApplicationState.Game, app.CurrentState);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void The_shop_opens_its_links()
        {
            BootMenu();
            sections.Get<SectionButton>("shopButton").GetComponent<Button>().Click();
            shop.Get<Button>("whatButton").Click();
            shop.Get<Button>("whereButton").Click();
            Assert.Equal(new[] { "https://www.jalrolix.example/concept", "https://www.jalrolix.example/pointsdevente" }, Application.openedURLs);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void A_demo_player_meets_the_connection_wall_no_scan_and_the_local_quests()
        {
            BootMenu(demo: true);
            play.Get<Button>("leaderboardButton").Click();
            Assert.Equal("Vous devez vous connecter pour accéder à cette fonctionnalité", PopupText);
            Answer(true);
            Run(() => app.CurrentState == quarefen.jalrolix.ApplicationState.Login);
            Assert.False(recon.Get<RecoScreen>("recoScreen").gameObject.activeSelf);
            Assert.True(settings.Get<Button>("loginButton").gameObject.activeSelf);
            Assert.False(settings.Get<Button>("logoutButton").gameObject.activeSelf);
            DefiHolder holder = quests.Get<DefiHolder>("defisHolder");
            Assert.Equal(new[] { typeof(DefiManagerWoky), typeof(DefiManagerBonus), typeof(DefiManagerClan) },
                new[] { "DefiTopTransform", "DefiMiddleTransform", "DefiDownTransform" }.Select(t => holder.Get<Transform>(t).GetComponentInChildren<DefiManager>().GetType()));
            Assert.Empty(exceptions);
        }
    }
}
