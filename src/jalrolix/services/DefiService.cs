/*
 * Fetches and replaces the player's challenges (Defi) over REST and turns the server's quest
 * records into Defi objects. GetDefis answers a demo profile with a fixed local list and otherwise
 * sends a GET to ActionUri. RemoveDefi sends a DELETE for one id and hands back the replacement
 * quest that the server returns. Each request's lambda picks the OnRequestResult overload whose
 * callback and result types match, and that overload builds the model and calls the callback. A
 * null callback is skipped.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services.models;
using quarefen.VSS;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.services
{
    public class DefiService : Service<DefiServiceData>
    {
        /// <summary>
        /// Shape of the GET reply: the nb...Done counts are copied into DefisData and the quests
        /// are converted one by one.
        /// </summary>
        [Serializable]
        public class REST_QuestResponse
        {
            public List<REST_Quest> quests;
            public int rerollLeft;
            public int nbFamilyDone;
            public int nbBonusDone;
            public int nbWokyDone;
        }

        [Serializable]
        public class REST_QuestDeleteResponse
        {
            public REST_Quest newQuest;
        }

        protected override void DoInit()
        {

        }

        public void GetDefis(Action<DefisData> callback)
        {
            // The profile must already be loaded, because isDemoProfile is read from it before any
            // request is made.
            var profileService = VSS.Services.Instance.GetService<ProfileService>();

            if (profileService.Profile.isDemoProfile)
            {
                GetDemoDefis(callback);
                return;
            }

            var restService = VSS.Services.Instance.GetService<RESTService>();
            restService.MakeApiRequest<REST_QuestResponse>(data.ActionUri, (success, result, error) => OnRequestResult(callback, success, result, error), BestHTTP.HTTPMethods.Get);
        }

        private void GetDemoDefis(Action<DefisData> callback)
        {
            // This local shadows the service's data field, so data in this method means the new
            // DefisData.
            var data = new DefisData();
            data.defiBonusCompleted = 0;
            data.defiClanCompleted = 0;
            data.defiWokiCompleted = 0;
            data.defis = new List<Defi>();

            // All three demo entries share id 0 and reward -1 and differ only by type, target and
            // text.
            data.defis.Add(new Defi() { explaination = "Scanne ce monstre pour gagner plus de point.", id = 0, reward = -1, target = 10, type = DefiType.Woky });
            data.defis.Add(new Defi() { explaination = "Scanne ce bonus pour gagner plus de point.", id = 0, reward = -1, target = 7, type = DefiType.Bonus });
            data.defis.Add(new Defi() { explaination = "Scanne un monstre de ce clan pour gagner plus de point.", id = 0, reward = -1, target = 2, type = DefiType.Clan });

            if (callback != null) callback(data);
        }

        private void OnRequestResult(Action<DefisData> callback, bool success, REST_QuestResponse result, REST_Error error)
        {
            var data = new DefisData();
            data.defis = new List<Defi>();
            // On failure the callback still gets a DefisData with an empty list and zero counts,
            // never null.
            if (!success || result == null)
            {
                if (callback != null) callback(data);
                return;
            }

            data.defiBonusCompleted = result.nbBonusDone;
            // The server's family count fills the clan counter, matching the famille to Clan
            // mapping below.
            data.defiClanCompleted = result.nbFamilyDone;
            data.defiWokiCompleted = result.nbWokyDone;

            foreach (var quest in result.quests)
            {
                var defi = new Defi();
                {
                    defi.explaination = quest.Defi_descriptif;
                    // Ids and numbers arrive as strings; int.TryParse leaves 0 when the text is
                    // not an integer, so "12" gives 12 while null or "abc" gives 0.
                    int.TryParse(quest.Id, out defi.id);
                    int.TryParse(quest.Defi_lux, out defi.reward);
                    int.TryParse(quest.Defi_cible_id, out defi.target);

                    // Any other target string leaves type at the enum's default value.
                    switch (quest.Defi_cible)
                    {
                        case "famille":
                            defi.type = DefiType.Clan;
                            break;
                        case "woky":
                            defi.type = DefiType.Woky;
                            break;
                        case "bonus":
                            defi.type = DefiType.Bonus;
                            break;
                    }
                }
                data.defis.Add(defi);
            }

            if (callback != null) callback(data);
        }

        public void RemoveDefi(Action<Defi> callback, int defiId)
        {
            var restService = VSS.Services.Instance.GetService<RESTService>();
            // The id is appended to the path, so with the default ActionUri and id 5 the request
            // goes to /quests/5.
            restService.MakeApiRequest<REST_QuestDeleteResponse>(data.ActionUri + "/" + defiId, (success, result, error) => OnRequestResult(callback, success, result, error), BestHTTP.HTTPMethods.Delete);
        }

        private void OnRequestResult(Action<Defi> callback, bool success, REST_QuestDeleteResponse result, REST_Error error)
        {
            // Callers get null when the request fails or when the reply has no replacement quest
            // or no quest id.
            if (!success || result == null || result.newQuest == null || result.newQuest.Id == null)
            {
                if (callback != null) callback(null);
                return;
            }

            var quest = new Defi();
            
            quest.explaination = result.newQuest.Defi_descriptif;
            int.TryParse(result.newQuest.Id, out quest.id);
            int.TryParse(result.newQuest.Defi_lux, out quest.reward);
            int.TryParse(result.newQuest.Defi_cible_id, out quest.target);

            switch (result.newQuest.Defi_cible)
            {
                case "famille":
                    quest.type = DefiType.Clan;
                    break;
                case "woky":
                    quest.type = DefiType.Woky;
                    break;
                case "bonus":
                    quest.type = DefiType.Bonus;
                    break;
            }
            

            if (callback != null) callback(quest);
        }
    }

    [CreateAssetMenu(menuName = "Huby/Services/Defis Service Data")]
    public class DefiServiceData : ServiceData
    {
        public string ActionUri = "/quests";
    }
}
