/*
 * Runs each game service against the server started by ServerTest, through login and token
 * refresh, the profile, decks, onboarding, stories, leaderboards, bosses, quests, registration,
 * card scanning, CSV import and collection filters. Each test logs in or loads a profile first
 * when the service needs a session, then blocks on the service callbacks through Await. Some tests
 * drive a failure path by editing shared service data, such as the timeout, a base URI or the
 * subscribe URI, and put the old value back where later steps need it. One test calls a private
 * result handler through reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.initiation.ui;
using quarefen.jalrolix.login.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.services.models;
using quarefen.VSS;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ServicesTests : ServerTest
    {
        [Fact]
        public void A_password_login_saves_a_token_that_a_later_start_refreshes()
        {
            // A wrong password must return false and leave the service unauthenticated.
            Assert.False(Login("player1", "wrong"));
            Assert.False(Service<RESTService>().IsAuthenticated);
            Assert.True(Login());
            string first = Service<RESTService>().Token.refresh_token;
            // The token is saved under dataPath in a file named after the token type's full name
            // with a .ff extension.
            Assert.True(File.Exists(Path.Combine(dataPath, typeof(REST_Token).FullName + ".ff")));

            // The parameterless Authenticate starts from the saved token and must return a
            // different refresh token than the one from the password login.
            Assert.True(Await<bool>(cb => Service<RESTService>().Authenticate(cb)));
            Assert.NotEqual(first, Service<RESTService>().Token.refresh_token);

            // Logout's callback carries no value, so it is wrapped to answer true for Await.
            Await<bool>(cb => Service<RESTService>().Logout(() => cb(true)));
            Assert.False(Service<RESTService>().IsAuthenticated);
            // After logout, the parameterless Authenticate no longer succeeds.
            Assert.False(Await<bool>(cb => Service<RESTService>().Authenticate(cb)));
        }

        [Fact]
        public void The_profile_comes_with_its_collection_and_decks()
        {
            LoadProfile();
            Profile profile = Service<ProfileService>().Profile;
            Assert.False(profile.isDemoProfile);
            Assert.Equal("player1", profile.user);
            Assert.Equal(1250, profile.lux);
            Assert.Equal(HubyClan.blue, profile.clan.hubyClan);
            Assert.Equal("homme", profile.avatar.name);
            Assert.Contains(profile.trophies, t => t.id == 6);
            // The server-side account holds 18 cards, and each one must resolve to a front.
            Assert.Equal(18, profile.collection.Deltas.Count);
            Assert.All(profile.collection.Deltas, d => Assert.NotNull(d.Front));
            Assert.Equal(new[] { "Premier deck", "Deck du tournoi" }, profile.decks.Select(d => d.name));
            Assert.All(profile.decks[0].Deltas, d => Assert.NotNull(d.Back));

            // a host whose accept queue is full never answers the connection: the connect timeout fails the call
            var quiet = new TcpListener(IPAddress.Loopback, 0);
            // A backlog of 0 plus the one queued client below fills the accept queue.
            quiet.Start(0);
            using var queued = new TcpClient("127.0.0.1", ((IPEndPoint)quiet.LocalEndpoint).Port);
            // A connectionTimeout of 1 on the shared REST data keeps the failing call short.
            Services.Instance.GetServiceData<RESTData>().connectionTimeout = 1;
            // apiBaseUri is overwritten by name, so the next profile request goes to the silent
            // listener instead of the test server.
            Service<RESTService>().Set("apiBaseUri", new Uri("http://" + quiet.LocalEndpoint + "/"));
            // The timed-out call must answer false through the callback and must not throw.
            Assert.False(Await<bool>(cb => Service<ProfileService>().GetProfile(cb, false)));
            quiet.Stop();
        }

        [Fact]
        public void The_demo_profile_is_built_without_the_server()
        {
            LoadProfile(demo: true);
            Profile profile = Service<ProfileService>().Profile;
            Assert.True(profile.isDemoProfile);
            // The demo collection has 12 cards, each flagged free and given a front, and it ships
            // one deck.
            Assert.Equal(12, profile.collection.Deltas.Count);
            Assert.All(profile.collection.Deltas, d => Assert.True(d.isFreeDelta && d.Front != null));
            Assert.Equal("DECKapsuleur", Assert.Single(profile.decks).name);
        }

        /// <summary>
        /// Builds an unsaved deck (id -1) from 12 collection cards, starting at index 3 and laid
        /// out as 3 stacks of 4. For example, i = 5 goes to stack 1, slot 1, and takes Deltas[8].
        /// The collection needs at least 15 cards.
        /// </summary>
        static Deck NewDeck(Profile profile, string name)
        {
            var deck = new Deck { id = -1, name = name };
            var cards = profile.collection.Deltas;
            for (int i = 0; i < 12; i++) deck.Stacks[i / 4][i % 4] = cards[i + 3];
            return deck;
        }

        [Fact]
        public void Decks_are_created_updated_and_deleted_on_the_server()
        {
            LoadProfile();
            Profile profile = Service<ProfileService>().Profile;
            DeckService decks = Service<DeckService>();

            // Creating a deck answers (true, -1), and the new deck then shows up in the profile's
            // own deck list with Deltas[3] in its first slot.
            Assert.Equal((true, -1), Await<bool, int>(cb => decks.UpdateDeck(NewDeck(profile, "Nouveau"), cb)));
            Deck created = profile.decks.Single(d => d.name == "Nouveau");
            Assert.Equal(profile.collection.Deltas[3].Id, created.Stacks[0][0].Id);

            // A new deck that reuses an existing deck's name is refused with 409.
            Assert.Equal((false, 409), Await<bool, int>(cb => decks.UpdateDeck(NewDeck(profile, "Premier deck"), cb)));

            created.name = "Renommé";
            // Sending the created deck again, now with a server id, renames it in place instead of
            // adding a second deck.
            Assert.True(Await<bool, int>(cb => decks.UpdateDeck(created, cb)).Item1);
            Assert.Contains(profile.decks, d => d.id == created.id && d.name == "Renommé");

            Assert.True(Await<bool>(cb => decks.DeleteDeck(created, cb)));
            Assert.DoesNotContain(profile.decks, d => d.id == created.id);
            // After the delete, only the profile's two starting decks remain.
            Assert.Equal(2, profile.decks.Count);
        }

        [Fact]
        public void Onboarding_state_is_read_and_sent()
        {
            // The account named newbie is expected to start with onboarding still pending.
            Login("newbie");
            InitiationService initiation = Service<InitiationService>();
            // A method group that matches Action<Action<T>> can be passed straight to Await.
            Assert.True(Await<InitiationStateResult>(initiation.GetInitiationState).shouldTriggerInitiationStep);

            var avatars = Services.Instance.GetServiceData<ProfileServiceData>().avatars;
            var form = new InitiationFormData { selectedAvatar = avatars["femme"], selectedClan = HubyClan.yellow };
            // Sending an avatar picked from the service data and a clan clears the pending flag on
            // the next read.
            Assert.True(Await<InitiationResult>(cb => initiation.SendInitiationData(form, cb)).success);
            Assert.False(Await<InitiationStateResult>(initiation.GetInitiationState).shouldTriggerInitiationStep);

            // The onboarded account must now load a profile.
            LoadProfile(false);
        }

        [Fact]
        public void Stories_are_listed_with_their_dates_and_pictures()
        {
            Login();
            StoryService stories = Service<StoryService>();
            Stories list = Await<Stories>(stories.GetStories);
            Assert.Equal(new DateTime(2024, 3, 1, 9, 0, 0), list.headStory.date);
            Assert.NotEmpty(list.actus);
            // DownloadPicture answers with the story and a sprite filled in; the server's picture
            // is 1 pixel wide.
            Story withPicture = Await<Story>(cb => stories.DownloadPicture(cb, list.headStory));
            Assert.NotNull(withPicture.sprite);
            Assert.Equal(1, withPicture.sprite.texture.width);
        }

        [Fact]
        public void Leaderboards_and_search_come_from_the_server()
        {
            Login();
            LeaderboardService boards = Service<LeaderboardService>();
            Leaderboards all = Await<Leaderboards>(boards.GetLeaderboards);
            // The logged-in player sits in the around-me block of the global board, and every
            // entry in the clan top list is in the player's clan.
            Assert.Equal("player1", all.global.around.me.name);
            Assert.All(all.clan.top, p => Assert.Equal(HubyClan.blue, p.clan.hubyClan));
            // The global top list is larger than the clan one, and the circles board is empty for
            // this account.
            Assert.True(all.global.top.Count > all.clan.top.Count);
            Assert.Empty(all.circles.top);

            // A partial name matches exactly one player.
            LeaderboardSearchList found = Await<LeaderboardSearchList>(cb => boards.GetLeaderboardSearch(cb, "Emm"));
            Assert.Equal("Emma", Assert.Single(found.SearchResult).name);
        }

        [Fact]
        public void Boss_progress_decks_and_a_beaten_boss_trophy()
        {
            LoadProfile();
            BossService bosses = Service<BossService>();
            // Progress starts at 1, and beating boss 1 moves it to 2.
            Assert.Equal(1, Await<int>(bosses.GetProgression));
            Deck bossDeck = Await<Deck>(cb => bosses.GetDeck(cb, 1));
            Assert.All(bossDeck.Deltas, d => Assert.True(d.Front != null && d.Back != null));

            // The boss-beaten call answers with a success flag and the trophy it awarded.
            var (ok, trophy) = Await<bool, Trophy>(cb => bosses.SendBossBeaten(cb, 1));
            Assert.True(ok);
            Assert.Equal(3, trophy.id);
            Assert.Equal(2, Await<int>(bosses.GetProgression));

            // a trophy whose obtention date is missing is still reported
            var reply = new BossService.REST_BossUpdateResult { success = "true", trophy = new REST_Trophy { Utilisateurstrophee_trophee_id = 3 } };
            (bool, Trophy) answer = default;
            // The private OnRequestResult is picked by its four parameter types. It gets a reply
            // whose trophy carries only an id, and the callback stores what it receives in answer.
            typeof(BossService).GetMethod("OnRequestResult", BindingFlags.Instance | BindingFlags.NonPublic, new[] { typeof(Action<bool, Trophy>), typeof(bool), reply.GetType(), typeof(REST_Error) })
                .Invoke(bosses, new object[] { (Action<bool, Trophy>)((a, b) => answer = (a, b)), true, reply, null });
            // The null-conditional lets a missing trophy show up as a failed comparison instead of
            // an exception.
            Assert.Equal((true, 3), (answer.Item1, answer.Item2?.id));
        }

        [Fact]
        public void Quests_are_listed_and_one_is_replaced()
        {
            LoadProfile();
            DefiService defis = Service<DefiService>();
            DefisData data = Await<DefisData>(defis.GetDefis);
            // Three quests are listed, and at least one of them is a clan quest.
            Assert.Equal(3, data.defis.Count);
            Assert.Contains(data.defis, d => d.type == DefiType.Clan);
            Defi replaced = data.defis[0];
            // RemoveDefi answers with the replacement quest, which must have a new id.
            Defi fresh = Await<Defi>(cb => defis.RemoveDefi(cb, replaced.id));
            Assert.NotEqual(replaced.id, fresh.id);
            // A fresh listing no longer holds the removed quest.
            Assert.DoesNotContain(Await<DefisData>(defis.GetDefis).defis, d => d.id == replaced.id);
        }

        [Fact]
        public void Registration_checks_names_then_subscribes_an_account_that_can_log_in()
        {
            SubscriptionService subscription = Service<SubscriptionService>();
            // An existing login is reported as used, while the new login and mail are free.
            Assert.True(Await<bool>(cb => subscription.IsLoginUsed("player1", cb)));
            Assert.False(Await<bool>(cb => subscription.IsLoginUsed("nouveau", cb)));
            Assert.False(Await<bool>(cb => subscription.IsMailUsed("nouveau@mail.example", cb)));

            var form = new RegisterFormData
            {
                login = "nouveau", password = "motdepasse1", mail = "nouveau@mail.example", firstname = "Léa", lastname = "Martin",
                birthdate = DateTime.Now.AddYears(-10), parentalMail = "parent@mail.example"
            };
            // A birthdate ten years back means the form requires parental consent.
            Assert.True(form.NeedParentalAuth);
            // an answer with HTTP success but no success flag is a refusal
            var data = Services.Instance.GetServiceData<SubscriptionServiceData>();
            string uri = data.subscribeUri;
            // Pointing subscribeUri at the mail-check endpoint produces that reply, and the real
            // URI is put back before the actual subscription.
            data.subscribeUri = data.isMailUsedUri;
            Assert.False(Await<bool, REST_Error>(cb => subscription.Subscribe(form, cb)).Item1);
            data.subscribeUri = uri;

            // the birthdate goes out as dd/MM/yyyy whatever the device's date separator
            CultureInfo culture = CultureInfo.CurrentCulture;
            // A clone of the invariant culture is writable, so its date separator can be set to
            // '.'. The original culture is restored before any assertion can throw.
            CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator = ".";
            var (ok, error) = Await<bool, REST_Error>(cb => subscription.Subscribe(form, cb));
            CultureInfo.CurrentCulture = culture;
            // If the subscription fails, the server's error description becomes the assertion
            // message.
            Assert.True(ok, error?.error_description);
            Assert.True(Await<bool>(cb => subscription.IsMailUsed("nouveau@mail.example", cb)));
            // The new account can log in with its mail in the login field.
            Assert.True(Login("nouveau@mail.example", "motdepasse1"));
        }

        [Fact]
        public void A_scanned_link_adds_its_card_and_other_links_are_refused()
        {
            LoadProfile();
            ReconService recon = Service<ReconService>();
            // A link on the expected host with a known code adds a card with front 25 and back 1,
            // and it returns lux and a quest.
            ReconResult result = Await<ReconResult>(cb => recon.SendScannedCard("https://www.card-scan.example/c/scan-001", cb));
            Assert.Null(result.error);
            Assert.Equal((25, 1), (result.delta.Front.Id, result.delta.Back.Id));
            Assert.True(result.lux > 0);
            Assert.NotEmpty(result.quest);

            // The same host with an unknown code reaches the server and comes back with an error.
            Assert.NotNull(Await<ReconResult>(cb => recon.SendScannedCard("https://www.card-scan.example/c/nothing", cb)).error);
            // A link to another host, or text that is not a link, answers null.
            Assert.Null(Await<ReconResult>(cb => recon.SendScannedCard("https://elsewhere.example/c/scan-001", cb)));
            Assert.Null(Await<ReconResult>(cb => recon.SendScannedCard("not a link", cb)));

            LoadProfile();
            // Reloading shows 19 cards, one more than the 18 in the first load.
            Assert.Equal(19, Service<ProfileService>().Profile.collection.Deltas.Count);
        }

        [Fact]
        public void Card_fronts_are_imported_from_csv()
        {
            string csv = Path.Combine(dataPath, "fronts.csv");
            // A header row and two card rows. The three columns after the image become the blue,
            // yellow and red attack values, as 6, 1 and 2 on the second row show.
            File.WriteAllText(csv, "id,name,color,rarity,image,blue,yellow,red\n7,Dorpic,Blue,Common,dorpic.png,4,0,1\n10,Halzel,Blue,Legendary,halzel.png,6,1,2\n");
            var fronts = DeltaImporter.ImportFronts(csv);
            Assert.Equal(2, fronts.Length);
            Assert.Equal(("Halzel", Rarity.Legendary, 6, 1, 2), (fronts[1].name, fronts[1].rarity, fronts[1].blueAttack, fronts[1].yellowAttack, fronts[1].redAttack));
        }

        [Fact]
        public void The_collection_filters_by_colour_rarity_bonus_and_disabled_cards()
        {
            Deltas deltas = Services.Instance.GetServiceData<DeckServiceData>().deltas;
            // The indexer takes a front id, a back id and a flag. The card with front 7 uses back
            // 0, and the card with front 8 uses the first back whose bonus is Bomb.
            var blueCommon = deltas[7, 0, false];
            var redRare = deltas[8, deltas.backs.First(b => b.Bonus == Bonus.Bomb).Id, false];
            var filter = new CollectionFilter { blue = false };
            Assert.False(filter.Filter(blueCommon));
            Assert.True(filter.Filter(redRare));
            // Merging a filter with rare off leaves blue off and now rejects the card with front
            // 8.
            filter.UpdateFilter(new CollectionFilter { rare = false });
            Assert.Equal(false, filter.blue);
            Assert.False(filter.Filter(redRare));
            // With bomb off and noBonus on, the card with back 0 passes and the bomb card is
            // rejected.
            filter = new CollectionFilter { blue = true, bomb = false, noBonus = true };
            Assert.True(filter.Filter(blueCommon));
            Assert.False(filter.Filter(redRare));
            var owned = new Delta(42, blueCommon.Back, blueCommon.Front, false);
            // Disabled cards are matched by id: a separate Delta with id 42 rejects owned, and the
            // null entry in the list does not stop the check.
            Assert.False(new CollectionFilter { disabledDeltas = new List<Delta> { null, new Delta(42, null, null, false) } }.Filter(owned));
        }
    }
}
