/*
 * Builds card collections and 3-by-4 decks of Delta cards, either from fixed demo data or from
 * REST responses, and sends deck saves and deletions back to the server. Each Delta is assembled
 * from a server or demo id plus a back and a front looked up by Id in data.deltas.backs and
 * data.deltas.fronts. Requests go through RESTService, and each result is turned into models by an
 * OnRequestResult overload; the overload is picked by the callback type. After a successful save
 * or delete, the deck list is fetched again and stored in ProfileService.Profile.decks before the
 * caller's callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using quarefen.jalrolix.services.models;
using BestHTTP;
using quarefen.VSS;
using quarefen.jalrolix.commons.models;

namespace quarefen.jalrolix.services
{
    /// <summary>
    /// Service specialised on DeckServiceData, whose data member supplies the endpoint URIs and the
    /// back and front catalogues that every Delta lookup reads.
    /// </summary>
    public class DeckService : Service<DeckServiceData>
    {
        protected override void DoInit()
        {

        }

        /// <summary>
        /// Builds the demo collection without any request and calls back synchronously. It holds
        /// twelve Deltas with ids 1000000001 to 1000000012, all passing true as the last
        /// constructor argument.
        /// </summary>
        public void GetDemoCollection(Action<Collection> callback)
        {
            Collection coll = new Collection();
            List<Delta> deltaList = new List<Delta>();

            // Each line pairs a back Id with a front Id; these twelve pairs, in this order, match
            // the twelve cells that GetDemoDeck fills stack by stack.
            deltaList.Add(new Delta(1000000001, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 1), true));
            deltaList.Add(new Delta(1000000002, data.deltas.backs.Find(b => b.Id == 1), data.deltas.fronts.Find(f => f.Id == 44), true));
            deltaList.Add(new Delta(1000000003, data.deltas.backs.Find(b => b.Id == 2), data.deltas.fronts.Find(f => f.Id == 19), true));
            deltaList.Add(new Delta(1000000004, data.deltas.backs.Find(b => b.Id == 10), data.deltas.fronts.Find(f => f.Id == 15), true));
            deltaList.Add(new Delta(1000000005, data.deltas.backs.Find(b => b.Id == 5), data.deltas.fronts.Find(f => f.Id == 28), true));
            deltaList.Add(new Delta(1000000006, data.deltas.backs.Find(b => b.Id == 12), data.deltas.fronts.Find(f => f.Id == 37), true));
            deltaList.Add(new Delta(1000000007, data.deltas.backs.Find(b => b.Id == 13), data.deltas.fronts.Find(f => f.Id == 51), true));
            deltaList.Add(new Delta(1000000008, data.deltas.backs.Find(b => b.Id == 14), data.deltas.fronts.Find(f => f.Id == 57), true));
            deltaList.Add(new Delta(1000000009, data.deltas.backs.Find(b => b.Id == 15), data.deltas.fronts.Find(f => f.Id == 4), true));
            deltaList.Add(new Delta(1000000010, data.deltas.backs.Find(b => b.Id == 16), data.deltas.fronts.Find(f => f.Id == 55), true));
            deltaList.Add(new Delta(1000000011, data.deltas.backs.Find(b => b.Id == 17), data.deltas.fronts.Find(f => f.Id == 23), true));
            deltaList.Add(new Delta(1000000012, data.deltas.backs.Find(b => b.Id == 18), data.deltas.fronts.Find(f => f.Id == 33), true));

            coll.Deltas = deltaList;

            if (callback != null)
            {
                callback(coll);
            }
        }

        /// <summary>
        /// With isDemo set, the callback runs synchronously with the demo collection. Otherwise a
        /// GET to data.collectionActionUri is issued and the callback runs later, when the request
        /// completes.
        /// </summary>
        public void GetCollection(Action<Collection> callback, bool isDemo)
        {
            if (isDemo)
            {
                GetDemoCollection(callback);
                return;
            }

            RESTService restService = Services.Instance.GetService<RESTService>();

            restService.MakeApiRequest<REST_Collection>(data.collectionActionUri,
                (success, result, error) =>
                {
                    OnRequestResult(callback, success, result, error);
                }, method: HTTPMethods.Get);
        }

        /// <summary>
        /// Maps the collection response into a Collection. When the request fails or the result is
        /// null, the callback still runs, with a new Collection whose Deltas is never assigned. The
        /// error argument is not read here.
        /// </summary>
        void OnRequestResult(Action<Collection> callback, bool success, REST_Collection result, REST_Error error)
        {
            Collection coll = new Collection();
            List<Delta> deltaList = new List<Delta>();

            if (!success || result == null)
            {
                if (callback != null)
                {
                    callback(coll);
                }
                return;
            }

            foreach (REST_Delta rd in result.collection)
            {
                // Carte_bonus_id selects the back, Carte_woky_id selects the front and Carte_demo
                // becomes the last flag; rd.Id is kept as the Delta id.
                deltaList.Add(new Delta(rd.Id, data.deltas.backs.Find(b => b.Id == rd.Carte_bonus_id), data.deltas.fronts.Find(f => f.Id == rd.Carte_woky_id), rd.Carte_demo));
            }

            coll.Deltas = deltaList;

            if (callback != null)
            {
                callback(coll);
            }

        }

#region DECKS

        /// <summary>
        /// Builds a single demo deck, id 342, and calls back synchronously with a one-element list.
        /// The writes index Stacks directly, so they rely on a new Deck already having three stacks
        /// of four cells.
        /// </summary>
        void GetDemoDeck(Action<List<Deck>> callback)
        {
            List<Deck> decks = new List<Deck>();

            Deck deck = new Deck();

            deck.id = 342;
            deck.name = "DECKapsuleur";

            deck.Stacks[0][0] = new Delta(1000000001, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 1), true);
            deck.Stacks[0][1] = new Delta(1000000002, data.deltas.backs.Find(b => b.Id == 1), data.deltas.fronts.Find(f => f.Id == 44), true);
            deck.Stacks[0][2] = new Delta(1000000003, data.deltas.backs.Find(b => b.Id == 2), data.deltas.fronts.Find(f => f.Id == 19), true);
            deck.Stacks[0][3] = new Delta(1000000004, data.deltas.backs.Find(b => b.Id == 10), data.deltas.fronts.Find(f => f.Id == 15), true);

            deck.Stacks[1][0] = new Delta(1000000005, data.deltas.backs.Find(b => b.Id == 5), data.deltas.fronts.Find(f => f.Id == 28), true);
            deck.Stacks[1][1] = new Delta(1000000006, data.deltas.backs.Find(b => b.Id == 12), data.deltas.fronts.Find(f => f.Id == 37), true);
            deck.Stacks[1][2] = new Delta(1000000007, data.deltas.backs.Find(b => b.Id == 13), data.deltas.fronts.Find(f => f.Id == 51), true);
            deck.Stacks[1][3] = new Delta(1000000008, data.deltas.backs.Find(b => b.Id == 14), data.deltas.fronts.Find(f => f.Id == 57), true);


            deck.Stacks[2][0] = new Delta(1000000009, data.deltas.backs.Find(b => b.Id == 15), data.deltas.fronts.Find(f => f.Id == 4), true);
            deck.Stacks[2][1] = new Delta(1000000010, data.deltas.backs.Find(b => b.Id == 16), data.deltas.fronts.Find(f => f.Id == 55), true);
            deck.Stacks[2][2] = new Delta(1000000011, data.deltas.backs.Find(b => b.Id == 17), data.deltas.fronts.Find(f => f.Id == 23), true);
            deck.Stacks[2][3] = new Delta(1000000012, data.deltas.backs.Find(b => b.Id == 18), data.deltas.fronts.Find(f => f.Id == 33), true);

            decks.Add(deck);

            if (callback != null)
            {
                callback(decks);
            }
        }

        /// <summary>
        /// Unlike the other getters, this returns the tutorial deck directly instead of through a
        /// callback. It reuses the demo deck id and Delta ids but with different pairings; some
        /// fronts occur twice, for example 41 and 49, and back 0 fills six cells.
        /// </summary>
        public Deck GetTutoDeck()
        {
            Deck deck = new Deck();

            deck.id = 342;
            deck.name = "DECKapsuleur";

            deck.Stacks[0][0] = new Delta(1000000001, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 16), true);
            deck.Stacks[0][1] = new Delta(1000000002, data.deltas.backs.Find(b => b.Id == 12), data.deltas.fronts.Find(f => f.Id == 15), true);
            deck.Stacks[0][2] = new Delta(1000000003, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 41), true);
            deck.Stacks[0][3] = new Delta(1000000004, data.deltas.backs.Find(b => b.Id == 3), data.deltas.fronts.Find(f => f.Id == 13), true);

            deck.Stacks[1][0] = new Delta(1000000005, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 30), true);
            deck.Stacks[1][1] = new Delta(1000000006, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 49), true);
            deck.Stacks[1][2] = new Delta(1000000007, data.deltas.backs.Find(b => b.Id == 7), data.deltas.fronts.Find(f => f.Id == 58), true);
            deck.Stacks[1][3] = new Delta(1000000008, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 29), true);


            deck.Stacks[2][0] = new Delta(1000000009, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 36), true);
            deck.Stacks[2][1] = new Delta(1000000010, data.deltas.backs.Find(b => b.Id == 13), data.deltas.fronts.Find(f => f.Id == 41), true);
            deck.Stacks[2][2] = new Delta(1000000011, data.deltas.backs.Find(b => b.Id == 7), data.deltas.fronts.Find(f => f.Id == 49), true);
            deck.Stacks[2][3] = new Delta(1000000012, data.deltas.backs.Find(b => b.Id == 0), data.deltas.fronts.Find(f => f.Id == 19), true);

            return deck;
        }

        /// <summary>
        /// Same demo-or-GET split as GetCollection, against data.decksActionUri. Non-demo calls
        /// with isDemo false are also used by the save and delete handlers to refresh the profile.
        /// </summary>
        public void GetDecks(Action<List<Deck>> callback, bool isDemo)
        {
            if (isDemo)
            {
                GetDemoDeck(callback);
                return;
            }

            RESTService restService = Services.Instance.GetService<RESTService>();

            restService.MakeApiRequest<REST_Decks>(data.decksActionUri,
                (success, result, error) =>
                {
                    OnRequestResult(callback, success, result, error);
                }, method: HTTPMethods.Get);
        }

        /// <summary>
        /// On failure or a null result, the callback receives an empty list, not null, so callers
        /// can iterate without checking.
        /// </summary>
        void OnRequestResult(Action<List<Deck>> callback, bool success, REST_Decks result, REST_Error error)
        {
            if (!success || result == null)
            {
                if (callback != null)
                {
                    callback(new List<Deck>());
                }

                return;
            }

            List<Deck> decks = new List<Deck>();

            foreach(REST_Deck rd in result.decks)
            {
                Deck d = new Deck();

                d.id = rd.id;
                d.name = rd.nom;

                foreach(REST_DeltaDeck rdd in rd.cartes)
                {
                    // Only positions with X in 0..2 and Y in 0..3 are placed, so a card at
                    // positionX 3 or positionY -1 is silently dropped. Cells with no card keep
                    // what the new Deck started with. If two cards share a position, the later one
                    // wins.
                    if (rdd.positionX < 3 && rdd.positionY < 4 && rdd.positionX >= 0 && rdd.positionY >= 0)
                    {
                        d.Stacks[rdd.positionX][rdd.positionY] = new Delta(rdd.id, data.deltas.backs.Find(b => b.Id == rdd.Carte_bonus_id), data.deltas.fronts.Find(f => f.Id == rdd.Carte_woky_id), rdd.Carte_demo);
                    }
                }

                decks.Add(d);
            }

            if (callback != null)
            {
                callback(decks);
            }
        }

        /// <summary>
        /// Flattens the deck into twelve entries, stack index as positionX and slot as positionY.
        /// Every cell is dereferenced for its Id, so all twelve must be filled before calling.
        /// </summary>
        public void UpdateDeck(Deck deck, Action<bool, int> callback)
        {
            RESTService restService = Services.Instance.GetService<RESTService>();

            REST_DeckUpdate decUp = new REST_DeckUpdate();

            decUp.cartes = new List<REST_DeltaDeckUpdate>();

            decUp.nom = deck.name;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Delta d = deck.Stacks[i][j];
                    decUp.cartes.Add(new REST_DeltaDeckUpdate() { id = d.Id, positionX = i, positionY = j });
                }
            }

            // An id of -1 marks a deck not yet on the server, which is sent with PUT to the base
            // URI. Any other id is sent with PATCH to the URI plus "/" and the id; for example,
            // deck 342 goes to decksActionUri + "/342".
            string uri = (deck.id == -1 ? data.decksActionUri : data.decksActionUri + "/" + deck.id);
            HTTPMethods method = (deck.id == -1 ? HTTPMethods.Put : HTTPMethods.Patch);

            restService.MakeApiRequest<REST_DeckUpdate, REST_DeckUpdateResponse>(uri, decUp,
                (success, result, error) =>
                {
                    OnRequestResult(callback, success, result, error);
                }, method: method);
        }

        /// <summary>
        /// On failure the callback gets false and the status code from the error object. On success
        /// the deck list is refetched before the callback gets true and -1, so listeners see the
        /// profile already updated. If the refetch itself fails, its empty list is what gets stored
        /// in the profile.
        /// </summary>
        void OnRequestResult(Action<bool, int> callback, bool success, REST_DeckUpdateResponse result, REST_Error error)
        {
            if (!success || result == null)
            {
                if (callback != null)
                {
                    callback(false, error.status_code);
                }
                return;
            }

            GetDecks((decks) =>
            {
                ProfileService profileService = Services.Instance.GetService<ProfileService>();
                profileService.Profile.decks = decks;

                if (callback != null)
                {
                    callback(true, -1);
                }
            }, false);
        }

        /// <summary>
        /// Sends DELETE to the deck's URI. The reply is read into the same response type used for
        /// saves.
        /// </summary>
        public void DeleteDeck(Deck deck, Action<bool> callback)
        {
            RESTService restService = Services.Instance.GetService<RESTService>();

            restService.MakeApiRequest<REST_DeckUpdateResponse>(data.decksActionUri + "/" + deck.id,
                (success, result, error) =>
                {
                    OnRequestResult(callback, success, result, error);
                }, method: HTTPMethods.Delete);
        }

        /// <summary>
        /// Mirrors the save handler: false on failure, otherwise refetch decks into the profile and
        /// then report true.
        /// </summary>
        void OnRequestResult(Action<bool> callback, bool success, REST_DeckUpdateResponse result, REST_Error error)
        {
            if (!success || result == null)
            {
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }

            GetDecks((decks) =>
            {
                    ProfileService profileService = Services.Instance.GetService<ProfileService>();
                    profileService.Profile.decks = decks;

                if (callback != null)
                {
                    callback(true);
                }
            }, false);
        }

        #endregion

        /// <summary>
        /// Shape of the collection response that OnRequestResult iterates.
        /// </summary>
        [Serializable]
        public class REST_Collection
        {
            public List<REST_Delta> collection;
        }

        /// <summary>
        /// One deck as returned by the server; nom becomes the deck name and cartes lists its
        /// placed cards.
        /// </summary>
        [Serializable]
        public class REST_Deck
        {
            public int id;
            public string nom;
            public List<REST_DeltaDeck> cartes;
        }

        [Serializable]
        public class REST_Decks
        {
            public List<REST_Deck> decks;
        }

        /// <summary>
        /// Request body built by UpdateDeck: the deck name plus all twelve placed card ids.
        /// </summary>
        [Serializable]
        public class REST_DeckUpdate
        {
            public string nom;
            public List<REST_DeltaDeckUpdate> cartes;
        }

        /// <summary>
        /// positionX is the stack index 0 to 2 and positionY is the slot 0 to 3, matching the loops
        /// in UpdateDeck.
        /// </summary>
        [Serializable]
        public class REST_DeltaDeckUpdate
        {
            public int id;
            public int positionX;
            public int positionY;
        }

        /// <summary>
        /// Reply to save and delete. The handlers count a non-null instance together with the
        /// success flag as success, and they do not read message.
        /// </summary>
        [Serializable]
        public class REST_DeckUpdateResponse
        {
            public string message;
        }
    }
}
