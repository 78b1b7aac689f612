/*
 * Loads the global and clan leaderboards and runs name searches over REST, converting the server's
 * REST_ rows into the shared PublicProfile models. GetLeaderboards and GetLeaderboardSearch either
 * send a GET to actionUri (with the search text appended for a search) or, when IsMocked is on in
 * a debug build, build a fake reply from the current profile and random values. That fake reply is
 * fed to the same handler after a delay. Both OnRequestResult overloads map rows the same way,
 * resolving each row's guide id to a clan through data.clans, and pass null to the callback when
 * the request failed.
 */
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services.models;
using quarefen.tools;
using quarefen.VSS;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace quarefen.jalrolix.services
{
    [Serializable]
    [CreateAssetMenu(menuName = "Huby/Services/Leaderboard Service Data")]
    public class LeaderboardServiceData : ServiceData
    {
        public string actionUri = "/leaderboard";

        /// <summary>
        /// Looked up by HubyClan for every converted row, so it must hold an entry for each guide
        /// id the server or the mock can return.
        /// </summary>
        public HubyClans clans;

        [Header("Testing")]
        [SerializeField]
        private bool isMocked = false;

        public bool IsMocked
        {
            get
            {
                // The serialized flag counts only in debug builds; other builds always make the
                // real request.
                return Debug.isDebugBuild ? isMocked : false;
            }
        }
    }

    

    public class LeaderboardService : Service<LeaderboardServiceData>
    {
        /// <summary>
        /// Row shape of the server reply: Utilisateur_pseudo becomes name, Utilisateur_lux becomes
        /// lux, and Utilisateur_guide_id, cast to HubyClan, selects the clan.
        /// </summary>
        [Serializable]
        public class REST_PublicProfile
        {
            /// <summary>
            /// Copied unchanged; the mocks draw it at random from 0 to 99999.
            /// </summary>
            public int Id;
            public string Utilisateur_pseudo;
            public int Rank;
            public int Utilisateur_guide_id;
            public int Utilisateur_lux;
        }

        [Serializable]
        public class REST_AroundPlayer
        {
            /// <summary>
            /// In the mock, previous gets the player's rank minus one and next the rank plus one.
            /// </summary>
            public REST_PublicProfile previous;
            public REST_PublicProfile me;
            public REST_PublicProfile next;
        }

        [Serializable]
        public class REST_Leaderboard
        {
            public List<REST_PublicProfile> top;
            /// <summary>
            /// Named aroundMe here but copied into Leaderboard.around by the handler.
            /// </summary>
            public REST_AroundPlayer aroundMe;
        }

        [Serializable]
        public class REST_Leaderboards
        {
            public REST_Leaderboard global;
            public REST_Leaderboard clan;
        }

        [Serializable]
        public class REST_SearchLeaderboardData
        {
            public string searchContent;
        }

        [Serializable]
        public class REST_LeaderboardSearch
        {
            public List<REST_PublicProfile> list;
        }

        /// <summary>
        /// One shared generator for RandomString; the mocks use UnityEngine.Random for every other
        /// random value.
        /// </summary>
        private static System.Random random = new System.Random();

        protected override void DoInit()
        {
            
        }

        public void GetLeaderboards(Action<commons.models.Leaderboards> callback)
        {
            var restService = Services.Instance.GetService<RESTService>();
            // Read only by the mock branch, which needs the profile and its clan to be loaded
            // already.
            var profileService = Services.Instance.GetService<ProfileService>();

            if (!data.IsMocked)
            {
                restService.MakeApiRequest<REST_Leaderboards>(data.actionUri, (success, result, error) => OnRequestResult(callback, success, result, error), BestHTTP.HTTPMethods.Get);
            }
            else
            {
                // The mock builds REST-level objects, so the conversion in OnRequestResult runs on
                // it just as it does on a server reply.
                var lead = new REST_Leaderboards();
                lead.clan = new REST_Leaderboard();
                lead.global = new REST_Leaderboard();

                lead.clan.top = new List<REST_PublicProfile>();

                // Each mock board gets 15 top rows with ranks 1 to 15 and lux falling from 10000
                // to 9986.
                var iterations = 15;
                var rnk = 0;

                for (int i = 0; i < iterations; i++)
                {
                    // Every clan-board row takes the player's own clan id.
                    lead.clan.top.Add(new REST_PublicProfile() { Utilisateur_guide_id = (int)profileService.Profile.clan.hubyClan, Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = 10000 - i, Utilisateur_pseudo = "Huby" + i, Rank = ++rnk});
                }

                lead.clan.aroundMe = new REST_AroundPlayer();
                // The neighbours sit one rank and one lux away from the player: with rank 28 and
                // lux 500, previous is rank 27 with lux 501 and next is rank 29 with lux 499.
                lead.clan.aroundMe.previous = new REST_PublicProfile() { Utilisateur_guide_id = (int)profileService.Profile.clan.hubyClan, Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = profileService.Profile.lux + 1, Utilisateur_pseudo = "Huby27", Rank = profileService.Profile.rank - 1 };
                lead.clan.aroundMe.me = new REST_PublicProfile() { Utilisateur_guide_id = (int)profileService.Profile.clan.hubyClan, Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = profileService.Profile.lux, Utilisateur_pseudo = profileService.Profile.user, Rank = profileService.Profile.rank };
                lead.clan.aroundMe.next = new REST_PublicProfile() { Utilisateur_guide_id = (int)profileService.Profile.clan.hubyClan, Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = profileService.Profile.lux - 1, Utilisateur_pseudo = "Huby29", Rank = profileService.Profile.rank + 1 };

                lead.global.top = new List<REST_PublicProfile>();

                iterations = 15;
                rnk = 0;

                for (int i = 0; i < iterations; i++)
                {
                    // Random.Range with int bounds excludes the upper bound, so global rows get
                    // clan ids 1 to 3.
                    lead.global.top.Add(new REST_PublicProfile() { Utilisateur_guide_id = UnityEngine.Random.Range(1,4), Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = 10000 - i, Utilisateur_pseudo = "Huby" + i, Rank = ++rnk });
                }

                lead.global.aroundMe = new REST_AroundPlayer();
                lead.global.aroundMe.previous = new REST_PublicProfile() { Utilisateur_guide_id = UnityEngine.Random.Range(1, 4), Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = profileService.Profile.lux + 1, Utilisateur_pseudo = "Huby43", Rank = profileService.Profile.rank - 1 };
                lead.global.aroundMe.me = new REST_PublicProfile() { Utilisateur_guide_id = (int)profileService.Profile.clan.hubyClan, Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = profileService.Profile.lux, Utilisateur_pseudo = profileService.Profile.user, Rank = profileService.Profile.rank };
                lead.global.aroundMe.next = new REST_PublicProfile() { Utilisateur_guide_id = UnityEngine.Random.Range(1, 4), Id = UnityEngine.Random.Range(0, 100000), Utilisateur_lux = profileService.Profile.lux - 1, Utilisateur_pseudo = "Huby45", Rank = profileService.Profile.rank + 1 };

                // The fake reply goes through the same handler as a real one, after a delay
                // argument of 1.
                agent.DelayInvoke(() => OnRequestResult(callback, true, lead, new REST_Error()), 1f);
            }
        }

        private void OnRequestResult(Action<commons.models.Leaderboards> callback, bool success, REST_Leaderboards result, REST_Error error)
        {
            // Only success is checked. A successful reply must carry both boards, each with top
            // and all three aroundMe rows, since every one of them is read below.
            if (!success)
            {
                if (callback != null) callback(null);
                return;
            }

            var leaderboards = new commons.models.Leaderboards();

            leaderboards.clan = new Leaderboard();
            leaderboards.clan.around = new AroundPlayer();
            // Each REST row becomes a PublicProfile with the same five fields; the clan comes from
            // data.clans through the guide id cast to HubyClan.
            leaderboards.clan.around.me = new PublicProfile()
            {
                clan = data.clans[(HubyClan)result.clan.aroundMe.me.Utilisateur_guide_id],
                id = result.clan.aroundMe.me.Id,
                lux = result.clan.aroundMe.me.Utilisateur_lux,
                name = result.clan.aroundMe.me.Utilisateur_pseudo,
                rank = result.clan.aroundMe.me.Rank
            };
            leaderboards.clan.around.previous = new PublicProfile
            {
                clan = data.clans[(HubyClan)result.clan.aroundMe.previous.Utilisateur_guide_id],
                id = result.clan.aroundMe.previous.Id,
                lux = result.clan.aroundMe.previous.Utilisateur_lux,
                name = result.clan.aroundMe.previous.Utilisateur_pseudo,
                rank = result.clan.aroundMe.previous.Rank
            };
            leaderboards.clan.around.next = new PublicProfile
            {
                clan = data.clans[(HubyClan)result.clan.aroundMe.next.Utilisateur_guide_id],
                id = result.clan.aroundMe.next.Id,
                lux = result.clan.aroundMe.next.Utilisateur_lux,
                name = result.clan.aroundMe.next.Utilisateur_pseudo,
                rank = result.clan.aroundMe.next.Rank
            };

            // Top rows keep the server's order; nothing here sorts them with
            // PublicProfile.CompareTo.
            leaderboards.clan.top = new List<commons.models.PublicProfile>();

            foreach (var top in result.clan.top)
            {
                var publicProfile = new PublicProfile()
                {
                    clan = data.clans[(HubyClan)top.Utilisateur_guide_id],
                    id = top.Id,
                    lux = top.Utilisateur_lux,
                    name = top.Utilisateur_pseudo,
                    rank = top.Rank
                };

                leaderboards.clan.top.Add(publicProfile);
            }

            // The global board is converted exactly like the clan board above.
            leaderboards.global = new Leaderboard();
            leaderboards.global.around = new AroundPlayer();
            leaderboards.global.around.me = new PublicProfile()
            {
                clan = data.clans[(HubyClan)result.global.aroundMe.me.Utilisateur_guide_id],
                id = result.global.aroundMe.me.Id,
                lux = result.global.aroundMe.me.Utilisateur_lux,
                name = result.global.aroundMe.me.Utilisateur_pseudo,
                rank = result.global.aroundMe.me.Rank
            };
            leaderboards.global.around.previous = new PublicProfile
            {
                clan = data.clans[(HubyClan)result.global.aroundMe.previous.Utilisateur_guide_id],
                id = result.global.aroundMe.previous.Id,
                lux = result.global.aroundMe.previous.Utilisateur_lux,
                name = result.global.aroundMe.previous.Utilisateur_pseudo,
                rank = result.global.aroundMe.previous.Rank
            };
            leaderboards.global.around.next = new PublicProfile
            {
                clan = data.clans[(HubyClan)result.global.aroundMe.next.Utilisateur_guide_id],
                id = result.global.aroundMe.next.Id,
                lux = result.global.aroundMe.next.Utilisateur_lux,
                name = result.global.aroundMe.next.Utilisateur_pseudo,
                rank = result.global.aroundMe.next.Rank
            };

            leaderboards.global.top = new List<commons.models.PublicProfile>();

            foreach (var top in result.global.top)
            {
                var publicProfile = new PublicProfile()
                {
                    clan = data.clans[(HubyClan)top.Utilisateur_guide_id],
                    id = top.Id,
                    lux = top.Utilisateur_lux,
                    name = top.Utilisateur_pseudo,
                    rank = top.Rank
                };

                leaderboards.global.top.Add(publicProfile);
            }

            // The circles board is empty but for the player's own row, so it can be shown.
            leaderboards.circles = new Leaderboard()
            {
                top = new List<commons.models.PublicProfile>(),
                around = new AroundPlayer() { previous = new PublicProfile(), me = leaderboards.global.around.me, next = new PublicProfile() }
            };

            // circles.around.me is the same object as global.around.me, so a change made to one
            // shows in the other; its previous and next rows are blank profiles with default
            // fields.
            if (callback != null) callback(leaderboards);
        }

        /// <summary>
        /// Returns DemoUser_ followed by length characters drawn from A to Z and 0 to 9, so length
        /// 5 gives a 14-character string and length 0 gives the prefix alone.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return "DemoUser_" + new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// The search text is placed straight into the path, for example "/leaderboard/bob", and
        /// is not escaped here.
        /// </summary>
        public void GetLeaderboardSearch(Action<LeaderboardSearchList> callback, string searchContent)
        {
            var profileService = Services.Instance.GetService<ProfileService>();
            var restService = Services.Instance.GetService<RESTService>();

            if (!data.IsMocked)
            {
                restService.MakeApiRequest<REST_LeaderboardSearch>(data.actionUri+"/"+searchContent, (success, result, error) => OnRequestResult(callback, success, result, error), BestHTTP.HTTPMethods.Get);
            }
            else
            {
                // The mock fills one list inside a list of lists and then sends only results[0],
                // so the loop below runs once.
                var results = new List<List<REST_PublicProfile>>();
                var searchResult = new List<REST_PublicProfile>();
                results.Add(searchResult);
                foreach (var search in results)
                {
                    // Int bounds exclude the maximum, so a mock search returns 10 to 19 rows
                    // ranked from 1 upward, with clan ids 0 to 2.
                    int itcount = UnityEngine.Random.Range(10, 20);
                    int rnk = 0;
                    for (int i = 0; i < itcount; i++)
                    {
                        // Each mock name starts with the search text, followed by a RandomString
                        // of 5 to 19 symbols after its DemoUser_ prefix.
                        var prof = new REST_PublicProfile()
                        {
                            Utilisateur_guide_id = UnityEngine.Random.Range(0, 3),
                            Id = UnityEngine.Random.Range(0, 100000),
                            Utilisateur_lux = UnityEngine.Random.Range(0, 10000),
                            Utilisateur_pseudo = searchContent + RandomString(UnityEngine.Random.Range(5, 20)),
                            Rank = ++rnk
                        };
                        search.Add(prof);
                    }
                }
                var lead = new REST_LeaderboardSearch()
                {
                    list = results[0]
                };

                // Delivered through the real handler after a delay argument of 5.
                agent.DelayInvoke(() => OnRequestResult(callback, true, lead, new REST_Error()), 5f);
            }
        }

        private void OnRequestResult(Action<LeaderboardSearchList> callback, bool success, REST_LeaderboardSearch result, REST_Error error)
        {
            // On success, result.list must be non-null, because it is iterated without a check.
            if (!success)
            {
                if (callback != null) callback(null);
                return;
            }
            // Declared outside the loop but reassigned on every pass, so each row gets its own
            // instance.
            PublicProfile profile = null;

            var resultList = new List<PublicProfile>();
            // Rows keep the order the server or the mock gave them; the search result is not
            // sorted here.
            foreach (var entry in result.list)
            {
                profile = new PublicProfile()
                {
                    id = entry.Id,
                    name = entry.Utilisateur_pseudo,
                    rank = entry.Rank,
                    clan = data.clans[(HubyClan)entry.Utilisateur_guide_id],
                    lux = entry.Utilisateur_lux
                };
                resultList.Add(profile);
            }

            var leaderboardSearch = new LeaderboardSearchList()
            {
                SearchResult = resultList
            };
            
            // An empty list still gives a LeaderboardSearchList with zero rows rather than null.
            if (callback != null) callback(leaderboardSearch);
        }
    }
}
