/*
 * ProfileService builds the player's Profile and reports the outcome through Action<bool>
 * callbacks. AutoLogin reads a locally saved profile through profileSaver and then refreshes it
 * with GetProfile. GetProfile takes one of three paths: a forced failure in debug builds, a
 * locally built guest profile, or a GET request whose REST_Profile is copied field by field into
 * the shared profile. Both the guest and server paths finish by asking DeckService for the
 * collection and the decks, and they report success only after both have arrived.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services.models;
using quarefen.saver;
using quarefen.tools;
using UnityEngine;

namespace quarefen.jalrolix.services
{

    public class ProfileService : global::quarefen.VSS.Service<ProfileServiceData>
    {
        /// <summary>
        /// Created in DoInit, so LoadProfile and SaveProfile need DoInit to have run first.
        /// </summary>
        private Saver<Profile> profileSaver;

        /// <summary>
        /// Shared by every path. AutoLogin replaces it with the loaded copy, while
        /// CreateDemoProfile and UpdateProfile create it only when it is null and otherwise
        /// overwrite that same instance in place.
        /// </summary>
        private Profile profile;
        public Profile Profile { get { return profile; } }

        protected override void DoInit()
        {
            this.profileSaver = new BinaryFileSaver<Profile>();
        }

        #region AUTO_LOGIN

        /// <summary>
        /// onLogin gets false as soon as the local load fails, without contacting the server.
        /// Otherwise it gets whatever result the non-guest GetProfile reports.
        /// </summary>
        public void AutoLogin(Action<bool> onLogin)
        {
            Debug.Log("PROFILE SERVICE :: AUTO LOGIN");
            LoadProfile((bool success, Profile localProfile) => {
                if (!success)
                {
                    Debug.LogWarning("PROFILE SERVICE :: LOCAL LOAD FAILED, COULD NOT CONTINUE AUTO LOGIN");
                    onLogin?.Invoke(false);
                    return;
                }
                Debug.Log("PROFILE SERVICE :: LOCAL LOAD SUCCESS");
                this.profile = localProfile;
                // The loaded profile only seeds the field. GetProfile then overwrites its
                // contents, so a server failure still leaves the loaded copy in place while
                // onLogin receives false.
                GetProfile(onLogin, false);
            });
        }

        #endregion

        #region PROFILE

        /// <summary>
        /// With isDemo set, nothing is requested from RESTService. That instance is only used for
        /// the server request.
        /// </summary>
        public void GetProfile(Action<bool> response, bool isDemo)
        {
            Debug.Log("PROFILE SERVICE :: GET PROFILE");
            RESTService restService = VSS.Services.Instance.GetService<RESTService>();
            // The debug-only failure switch answers false after a 5 second delay through the agent
            // and skips both the guest and server paths.
            if (data.ForceFailProfileRetrieve)
            {
                this.agent.DelayInvoke(() => {
                    response?.Invoke(false);
                }, 5f);
                return;
            }
            if (isDemo)
            {
                CreateDemoProfile(response);
            } else
            {
                // Only a successful request reaches UpdateProfile, and response is then called
                // from the deck callbacks rather than here.
                restService.MakeApiRequest<REST_Profile>(data.profileUri, (bool success, REST_Profile restProfile, REST_Error error) => {
                    if (success)
                        UpdateProfile(restProfile, response);
                    else
                        response?.Invoke(false);

                }, HTTPMethods.Get);
            }
            
            
        }

        private void CreateDemoProfile(Action<bool> response)
        {
            if (profile == null) profile = new Profile();
            profile.isDemoProfile = true;
            profile.user = "Invité";
            profile.rank = -1;
            // The integer overload of Random.Range excludes its upper bound, so avatarIndex is 0
            // or 1, selecting the "homme" or "femme" key in data.avatars.
            int avatarIndex = UnityEngine.Random.Range(0, 2);
            string avatarGender = avatarIndex == 0 ? "homme" : "femme";
            profile.avatar = data.avatars[avatarGender];
            profile.lux = 0;
            profile.idTournoi = "Non disponible";
            profile.clan = data.clans[HubyClan.blue];
            profile.level = 0;
            profile.xp = 0;
            profile.nextLevelXp = 0;
            profile.storyProgression = 3;
            profile.trophies = new List<Trophy>();
            profile.unseenTrophies = 0;
            // Collection and decks are cleared so the two callbacks below can tell whether the
            // other one has already finished.
            profile.collection = null;
            profile.decks = null;
            var deckService = VSS.Services.Instance.GetService<DeckService>();
            // The callback that runs second finds the other field non-null and calls response with
            // true, and the first stays silent. If a result comes back null, the other side never
            // sees it set and no response is made. The true argument asks DeckService for the
            // guest variant.
            deckService.GetCollection((collection) => {
                profile.collection = collection;
                if (profile.decks != null)
                    response?.Invoke(true);
            }, true);
            deckService.GetDecks((decks) => {
                profile.decks = decks;
                if (profile.collection != null)
                    response?.Invoke(true);
            }, true);
        }

        /// <summary>
        /// Fills the shared profile from the server reply. A failed int.TryParse writes 0: for
        /// example, Utilisateur_lux "12a" gives lux 0.
        /// </summary>
        private void UpdateProfile(REST_Profile restProfile, Action<bool> response)
        {
            if (profile == null) profile = new Profile();
            profile.isDemoProfile = false;
            profile.user = restProfile.Utilisateur_pseudo;
            int.TryParse(restProfile.Utilisateur_lux,out profile.lux);
            profile.rank = restProfile.Rank;
            profile.avatar = data.avatars[restProfile.avatar.Avatar_sexe];
            profile.idTournoi = restProfile.IDtournoi;
            int guideId = 0;
            int.TryParse(restProfile.Utilisateur_guide_id, out guideId);
            // The guide id is cast straight to HubyClan and used as a key into data.clans. An
            // unparsable id stays 0.
            profile.clan = data.clans[(HubyClan)guideId];
            int.TryParse(restProfile.level, out profile.level);
            int.TryParse(restProfile.experience, out profile.xp);
            int.TryParse(restProfile.experience_needed, out profile.nextLevelXp);
            int.TryParse(restProfile.pctAvancee, out profile.storyProgression);
            
            profile.trophies = new List<Trophy>();
            // In debug builds with mocking on, the server trophies are ignored. A
            // mockedTrophiesCount of 7 yields seven test trophies with ids 0 to 6.
            if (data.MockTrophies)
            {
                for (var i = 0; i < data.mockedTrophiesCount; i++)
                {
                    profile.trophies.Add(new Trophy() { id = i, title = "Trophée de test", description = "Ceci est un trophée de test" });
                }
            }
            else
            {
                foreach (var rTrophy in restProfile.trophy)
                {
                    Trophy trophy = new Trophy();
                    trophy.id = rTrophy.Utilisateurstrophee_trophee_id;
                    trophy.title = rTrophy.UtilisateursTropheeTitre;
                    trophy.description = rTrophy.UtilisateursTropheeMessage;
                    int.TryParse(rTrophy.UtilisateursTropheePoints, out trophy.points);
                    // A date that is not exactly "yyyy-MM-dd HH:mm:ss", e.g. "2020-01-05 14:03:00",
                    // leaves obtentionDate at its default.
                    DateTime.TryParseExact(rTrophy.Utilisateurstrophee_obtention, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out trophy.obtentionDate);
                    profile.trophies.Add(trophy);
                }
            }

            profile.unseenTrophies = restProfile.newTrophy;
            profile.collection = null;
            profile.decks = null;
            var deckService = VSS.Services.Instance.GetService<DeckService>();
            // Same completion handshake as CreateDemoProfile, but with false to request the
            // player's own collection and decks.
            deckService.GetCollection((collection) => {
                profile.collection = collection;
                if (profile.decks != null)
                    response?.Invoke(true);
            }, false);
            deckService.GetDecks((decks) => {
                profile.decks = decks;
                if (profile.collection != null)
                    response?.Invoke(true);
            }, false);
        }

        #endregion

        #region SAVING

        /// <summary>
        /// Hands the agent and the current profile to the saver, which reports through callback.
        /// </summary>
        private void SaveProfile(Action<bool> callback)
        {
            this.profileSaver.Save(agent, this.profile, callback);
        }

        /// <summary>
        /// The callback receives a success flag and the loaded Profile, which AutoLogin uses only
        /// when the flag is true.
        /// </summary>
        private void LoadProfile(Action<bool, Profile> callback)
        {
            this.profileSaver.Load(agent, callback);
        }

        #endregion

    }
}
