/*
 * Loads and reports a player's boss progress, boss decks and boss victories through a REST
 * service, with local fallbacks. Each public call first checks the demo flag on ProfileService.
 * For demo profiles it answers locally with boss 1, a fixed demo deck, or no trophy, and sends no
 * request. Otherwise it sends a request through RESTService, and a matching private
 * OnRequestResult overload turns the response into a game value for the callback. Decks are 3 by 4
 * grids of Delta whose backs and fronts are looked up by Id in the catalogue held by
 * BossServiceData, and failed requests yield defaults rather than errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BestHTTP;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services.models;
using quarefen.VSS;
using UnityEngine;

namespace quarefen.jalrolix.services
{
    /// <summary>
    /// Configuration for BossService, created from the editor's asset menu at this path; its values
    /// feed every request and every deck the service builds.
    /// </summary>
    [CreateAssetMenu(menuName = "Huby/Services/Boss Service Data")]
    public class BossServiceData : ServiceData
    {
        /// <summary>
        /// Progress is read with a plain request to this path, while UpdateActionUri, which holds
        /// the same path, receives a PUT with the beaten boss id.
        /// </summary>
        public string ProgressionActionUri = "/boss_progress";
        /// <summary>
        /// GetDeck appends "/" and the boss id, so boss 5 requests "/boss_deck/5".
        /// </summary>
        public string DeckActionUri = "/boss_deck";
        public string UpdateActionUri = "/boss_progress";
        /// <summary>
        /// Catalogue of card backs and fronts; every Delta built by the service looks up its back
        /// and front here by Id.
        /// </summary>
        public Deltas deltas;
        /// <summary>
        /// A trophy returned by the server becomes a Trophy only if its id resolves to a non-null
        /// entry here.
        /// </summary>
        public HubyTrophies availableTrophies;

        [Header("Testing")]
        [SerializeField]
        private bool mockTrophyResult;

        /// <summary>
        /// The serialized flag takes effect only in debug builds; in release builds this is always
        /// false.
        /// </summary>
        public bool MockTrophyResult => Debug.isDebugBuild && mockTrophyResult;
    }

    public class BossService : Service<BossServiceData>
    {
        [Serializable]
        public class REST_BossDeck
        {
            /// <summary>
            /// Each card names a back by bonusId, a front by wokyId, and a grid cell.
            /// </summary>
            public List<REST_BossDeltaDeck> cartes;
        }

        [Serializable]
        public class REST_BossDeltaDeck
        {
            public int bonusId;

            public int wokyId;
            /// <summary>
            /// Only 0 to 2 is accepted for positionX and only 0 to 3 for positionY when a deck is
            /// built.
            /// </summary>
            public int positionX;
            public int positionY;
        }

        [Serializable]
        public class REST_BossProgression
        {
            /// <summary>
            /// The current boss is sent as text and parsed to an int.
            /// </summary>
            public String utilisateur_current_boss;
        }

        [Serializable]
        public class REST_ReqBossUpdate
        {
            public int boss_id;
        }

        [Serializable]
        public class REST_BossUpdateResult
        {
            /// <summary>
            /// Not read; only the request's success flag and a non-null result decide the outcome.
            /// </summary>
            public string success;
            public REST_Trophy trophy;
        }

        protected override void DoInit()
        {
        }

        /// <summary>
        /// Demo profiles get boss 1 at once without a request; otherwise the value arrives later
        /// through the callback.
        /// </summary>
        public void GetProgression(Action<int> callback)
        {
            var profileService = Services.Instance.GetService<ProfileService>();

            if (profileService.Profile.isDemoProfile)
            {
                callback?.Invoke(1);
                return;
            }

            var restService = Services.Instance.GetService<RESTService>();
            restService.MakeApiRequest<REST_BossProgression>(data.ProgressionActionUri,
                (success, result, error) => { OnRequestResult(callback, success, result, error); });
        }

        private void OnRequestResult(Action<int> callback, bool success, REST_BossProgression result,
            REST_Error error)
        {
            // Progress falls back to 1 when the request fails, returns nothing or a value that is
            // not a number, so callers always get a value and the failure flag and error are ignored.
            var progress = 1;
            // The reset is needed because TryParse writes 0 on failure, so "abc" would otherwise
            // give boss 0 instead of 1; a null result skips parsing and keeps 1.
            if (result != null && !Int32.TryParse(result.utilisateur_current_boss, out progress))
                progress = 1;

            callback?.Invoke(progress);
        }

        /// <summary>
        /// Fixed tutorial layout, filled for each of the four positions from stack 2 down to 0.
        /// Every card gets a random id from 0 to 99999, and its back and front are found by Id in
        /// the catalogue.
        /// </summary>
        public Deck GetTutoDeck()
        {
            var deck = new Deck();
            deck.Stacks[2][0] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 44), false);
            deck.Stacks[1][0] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 28), false);
            deck.Stacks[0][0] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 48), false);
            deck.Stacks[2][1] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 11), false);
            deck.Stacks[1][1] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 4), false);
            deck.Stacks[0][1] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 39), false);
            deck.Stacks[2][2] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 17), false);
            deck.Stacks[1][2] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 41), false);
            // Back 11 here, and backs 3 and 1 below, are the only backs other than 0 in the
            // tutorial deck.
            deck.Stacks[0][2] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 11),
                data.deltas.fronts.Find((f) => f.Id == 7), false);
            deck.Stacks[2][3] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 24), false);
            deck.Stacks[1][3] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 3),
                data.deltas.fronts.Find((f) => f.Id == 27), false);
            deck.Stacks[0][3] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 1),
                data.deltas.fronts.Find((f) => f.Id == 57), false);
            return deck;
        }

        /// <summary>
        /// Deck given to demo profiles by GetDeck. It uses the same 3 by 4 grid and random ids as
        /// the tutorial deck, filled from stack 0 to 2 at each position.
        /// </summary>
        private Deck GetDemoDeck()
        {
            var deck = new Deck();
            deck.Stacks[0][0] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 39), false);
            deck.Stacks[1][0] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 10), false);
            deck.Stacks[2][0] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 53), false);
            deck.Stacks[0][1] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 19), false);
            deck.Stacks[1][1] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 17),
                data.deltas.fronts.Find((f) => f.Id == 4), false);
            deck.Stacks[2][1] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 25), false);
            deck.Stacks[0][2] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 4),
                data.deltas.fronts.Find((f) => f.Id == 42), false);
            deck.Stacks[1][2] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 12),
                data.deltas.fronts.Find((f) => f.Id == 48), false);
            deck.Stacks[2][2] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 6),
                data.deltas.fronts.Find((f) => f.Id == 9), false);
            deck.Stacks[0][3] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 20), false);
            deck.Stacks[1][3] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 0),
                data.deltas.fronts.Find((f) => f.Id == 60), false);
            deck.Stacks[2][3] = new Delta(UnityEngine.Random.Range(0, 100000),
                data.deltas.backs.Find((b) => b.Id == 13),
                data.deltas.fronts.Find((f) => f.Id == 31), false);
            return deck;
        }

        /// <summary>
        /// Demo profiles receive the demo deck synchronously, whatever bossId is; other profiles
        /// receive the server's deck later through the callback.
        /// </summary>
        public void GetDeck(Action<Deck> callback, int bossId)
        {
            var profileService = Services.Instance.GetService<ProfileService>();

            if (profileService.Profile.isDemoProfile)
            {
                callback?.Invoke(GetDemoDeck());
                return;
            }

            var restService = Services.Instance.GetService<RESTService>();
            restService.MakeApiRequest<REST_BossDeck>(data.DeckActionUri + "/" + bossId,
                (success, result, error) => { OnRequestResult(callback, success, result, error); });
        }

        private void OnRequestResult(Action<Deck> callback, bool success, REST_BossDeck result,
            REST_Error error)
        {
            // A failed or empty response still invokes the callback, with an empty Deck.
            if (!success || result == null)
            {
                callback?.Invoke(new Deck());
                return;
            }

            var deck = new Deck();
            // Cards are placed by their own coordinates, not by their order in the list; if two
            // cards share a cell, the later one stays.
            foreach (var rbdd in result.cartes)
            {
                // Cards outside the grid, such as positionX 3 or positionY -1, are dropped, which
                // keeps the Stacks indexing in range.
                if (rbdd.positionX < 3 && rbdd.positionY < 4 &&
                    rbdd.positionX >= 0 && rbdd.positionY >= 0)
                {
                    // The server sends no card id, so each Delta gets a random one from 0 to
                    // 99999, as in the fixed decks.
                    deck.Stacks[rbdd.positionX][rbdd.positionY] = new Delta(UnityEngine.Random.Range(0, 100000),
                        data.deltas.backs.Find((b) => b.Id == rbdd.bonusId),
                        data.deltas.fronts.Find((f) => f.Id == rbdd.wokyId), false);
                }
            }

            callback?.Invoke(deck);
        }

        /// <summary>
        /// The callback's bool reports whether the update succeeded; demo profiles always get false
        /// and no trophy, and nothing is sent.
        /// </summary>
        public void SendBossBeaten(Action<bool, Trophy> callback, int beatenBoss)
        {
            var profileService = Services.Instance.GetService<ProfileService>();

            if (profileService.Profile.isDemoProfile)
            {
                callback?.Invoke(false, null);
                return;
            }

            var restService = Services.Instance.GetService<RESTService>();

            // The PUT body carries only the beaten boss id.
            var req = new REST_ReqBossUpdate();
            req.boss_id = beatenBoss;
            restService.MakeApiRequest<REST_ReqBossUpdate, REST_BossUpdateResult>(data.UpdateActionUri, req,
                (success, result, error) => { OnRequestResult(callback, success, result, error); },
                HTTPMethods.Put);
        }

        private void OnRequestResult(Action<bool, Trophy> callback, bool success, REST_BossUpdateResult result,
            REST_Error error)
        {
            // Same outcome as for a demo profile: false and no trophy.
            if (!success || result == null)
            {
                callback?.Invoke(false, null);
                return;
            }

            // Stays null when the server awards nothing or awards a trophy missing from
            // availableTrophies; the callback then reports success without a trophy.
            Trophy trophy = null;

            // In debug builds with the mock flag set, a fixed test trophy with id 0 replaces
            // whatever the server returned, even when it returned none.
            if (data.MockTrophyResult)
            {
                trophy = new Trophy();
                trophy.id = 0;
                trophy.title = "Trophée de test";
                trophy.description = "Ceci est un trophée de test";
            }
            else if (result.trophy != null && data.availableTrophies[result.trophy.Utilisateurstrophee_trophee_id] != null)
            {
                trophy = new Trophy();
                trophy.id = result.trophy.Utilisateurstrophee_trophee_id;
                trophy.title = result.trophy.UtilisateursTropheeTitre;
                trophy.description = result.trophy.UtilisateursTropheeMessage;
                // Points that are missing or not a whole number leave trophy.points at 0, since
                // TryParse writes 0 on failure.
                Int32.TryParse(result.trophy.UtilisateursTropheePoints, out trophy.points);
                // A date that is missing or not in this exact invariant format leaves obtentionDate
                // at its default.
                DateTime.TryParseExact(result.trophy.Utilisateurstrophee_obtention, "yyyy-MM-dd HH:mm:ss",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out trophy.obtentionDate);
            }

            // Success is reported as true whether or not a trophy was built.
            callback?.Invoke(true, trophy);
        }
    }
}
