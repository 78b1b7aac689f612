/*
 * ReconService turns a scanned card URL into a ReconResult. SendScannedCard accepts only absolute
 * URLs whose host equals data.verificationHost and sends their last path segment as scan_key,
 * either by POST to actionURI or, in a mocked debug build, to a random card produced after 2
 * seconds. Both paths go through OnRequestResult, which maps the reply's card ids to a Delta,
 * copies lux and quests and converts the trophies before calling back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services.models;
using quarefen.tools;
using UnityEngine;
using UnityEngine.Networking;

namespace quarefen.jalrolix.services
{
    public class ReconService : quarefen.VSS.Service<ReconServiceData>
    {
        #region BASE_SERVICE

        protected override void DoInit()
        {
        }

        #endregion


        #region SCAN


        /// <summary>
        /// Any other input gets a null callback. For a path "/c/XYZ" the segments are "/", "c/",
        /// "XYZ", so scan_key is "XYZ". With a trailing slash the last segment keeps it ("XYZ/").
        /// </summary>
        public void SendScannedCard(string url, Action<ReconResult> callback)
        {
            Uri uri = null;
            Uri.TryCreate(url, UriKind.Absolute, out uri);
            if (uri != null && uri.Host.Equals(data.verificationHost))
            {

                REST_ReconData restData = new REST_ReconData()
                {
                    scan_key = uri.Segments.Last()
                };
                RESTService restService = VSS.Services.Instance.GetService<RESTService>();
                // IsMocked is false outside debug builds, so release builds always send the POST.
                if (!data.IsMocked)
                    restService.MakeApiRequest<REST_ReconData, REST_ReconResult>(data.actionURI, restData,
                        (bool success, REST_ReconResult result, REST_Error error) =>
                        {
                            OnRequestResult(callback, success, result, error);
                        }
                        ,
                        HTTPMethods.Post);
                else
                {
                    this.agent.DelayInvoke(() => {
                        Delta delta = Delta.GenerateRandom(0, data.deltas);
                        // The fabricated reply uses the random Delta's front and back ids. Lux is
                        // fixed at 100, and Carte_demo stays false. When ForceFailRecon is set,
                        // success is false and the error text comes from a fresh REST_Error.
                        this.OnRequestResult(callback, !data.ForceFailRecon, new REST_ReconResult()
                        {
                            card = new REST_Delta()
                            {
                                Carte_bonus_id = delta.Back.Id,
                                Carte_woky_id = delta.Front.Id
                            },
                            is_quest = false,
                            lux = 100,
                            quest = null
                        }, new REST_Error());

                    },2f);

                }
            }
            else
            {
                callback?.Invoke(null);
            }
        }

        /// <summary>
        /// The callback always receives an object from here, and quest is never null. On transport
        /// failure only error is set. On a server error, error and delta are set but lux and
        /// trophies are not. Otherwise every field is filled.
        /// </summary>
        private void OnRequestResult(Action<ReconResult> callback, bool success, REST_ReconResult result, REST_Error error)
        {

            ReconResult rResult = new ReconResult();
            rResult.quest = new List<string>();
            if (!success)
            {
                rResult.error = error.error_description;
                callback?.Invoke(rResult);
                return;
            }
            // A non-empty error_description from the server still yields the card's Delta, so
            // callers can show the card alongside the message.
            if (result.error_description != null && !result.error_description.Equals(String.Empty))
            {
                rResult.error = result.error_description;
                rResult.delta = this.data.deltas[result.card.Carte_woky_id, result.card.Carte_bonus_id, result.card.Carte_demo];
                callback?.Invoke(rResult);
                return;
            }

            rResult.delta = this.data.deltas[result.card.Carte_woky_id, result.card.Carte_bonus_id, result.card.Carte_demo];

            rResult.lux = result.lux;

            if (result.quest != null && result.quest.Count > 0)
            {
                foreach (string quest in result.quest)
                {
                    rResult.quest.Add(quest);
                }
            }


            // Only the full-success branch sets trophies, to an empty list when the reply has
            // none, so the error branches leave it null.
            rResult.trophies = new List<commons.models.Trophy>();

            if (result.trophy != null)
            {
                foreach (var rTrophy in result.trophy)
                {
                    commons.models.Trophy trophy = new commons.models.Trophy();
                    trophy.id = rTrophy.Utilisateurstrophee_trophee_id;
                    trophy.title = rTrophy.UtilisateursTropheeTitre;
                    trophy.description = rTrophy.UtilisateursTropheeMessage;
                    int.TryParse(rTrophy.UtilisateursTropheePoints, out trophy.points);
                    // Same strict date format as the profile trophies; a mismatch leaves the default.
                    DateTime.TryParseExact(rTrophy.Utilisateurstrophee_obtention, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out trophy.obtentionDate);
                    rResult.trophies.Add(trophy);
                }
            }

            callback?.Invoke(rResult);
        }

        #endregion
    }
}
