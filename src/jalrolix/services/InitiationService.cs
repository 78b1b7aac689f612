/*
 * Sends the player's first-step choices (avatar and clan) and reads whether that step is done,
 * using PATCH and GET on the same actionURI. InitiationServiceData holds the path, the avatar set
 * used to encode the choice, and testing flags that replace either request with a delayed fake
 * reply, in debug builds only. Each reply goes to the OnRequestResult overload for its type. That
 * overload turns it into the result class passed to the callback, or passes null when the request
 * failed.
 */
using UnityEngine;
using quarefen.VSS;
using System;
using quarefen.jalrolix.services.models;
using quarefen.jalrolix.initiation.ui;
using quarefen.tools;

namespace quarefen.jalrolix.services
{
    [CreateAssetMenu(menuName = "Huby/Services/Initiation Service Data")]
    [Serializable]
    public class InitiationServiceData : ServiceData
    {
        public string actionURI = "/first_step";
        public commons.HubyAvatars avatars;
        [Header("Testing")]
        [SerializeField]
        private bool isGetMocked = false;
        [SerializeField]
        private bool isPatchMocked = false;
        [SerializeField]
        private bool forceFailPatchUpdate = false;

        public bool IsGetMocked
        {
            get
            {
                // Outside a debug build the serialized flag is ignored and the real request is
                // always made.
                return Debug.isDebugBuild ? isGetMocked : false;
            }
        }

        public bool IsPatchMocked
        {
            get
            {
                return Debug.isDebugBuild ? isPatchMocked : false;
            }
        }

        public bool ForceFailPatchUpdate
        {
            get
            {
                // True only when the patch is mocked as well, so it has no effect on a real
                // request.
                return Debug.isDebugBuild ? forceFailPatchUpdate && IsPatchMocked : false;
            }
        }
    }

    [Serializable]
    public class REST_InitiationData
    {
        public REST_AvatarGenre avatar;
        public int clan;
    }

    [Serializable]
    public class REST_AvatarGenre
    {
        public bool genre;
    }

    [Serializable]
    public class REST_InitiationResult
    {
        public bool success;
    }

    public class InitiationResult
    {
        public bool success;
    }

    public class REST_InitiationStateResult
    {
        public bool done;
    }

    public class InitiationStateResult
    {
        public bool shouldTriggerInitiationStep;
    }

    public class InitiationService : Service<InitiationServiceData>
    {
        protected override void DoInit()
        {
            
        }

        public void SendInitiationData(InitiationFormData resultData, System.Action<InitiationResult> callback)
        {
            // genre is true only when the selected avatar equals the avatars entry under the key
            // homme; the clan enum is sent as its int value.
            REST_InitiationData requestData = new REST_InitiationData
            {
                avatar = new REST_AvatarGenre { genre =  resultData.selectedAvatar == data.avatars["homme"] },
                clan = (int)resultData.selectedClan
            };

            var restService = Services.Instance.GetService<RESTService>();

            if (!data.IsPatchMocked)
            {
                restService.MakeApiRequest<REST_InitiationData, REST_InitiationResult>(data.actionURI, requestData, (success, result, error) => OnRequestResult(callback, success, result, error), BestHTTP.HTTPMethods.Patch);
            }
            else
            {
                // The fake reply comes after a delay argument of 5 to DelayInvoke and reports
                // success unless ForceFailPatchUpdate is set; the request itself always counts as
                // succeeded.
                agent.DelayInvoke(() =>OnRequestResult(callback, true, new REST_InitiationResult(){ success = !data.ForceFailPatchUpdate}, new REST_Error()),5f);
            }
        }

        private void OnRequestResult(Action<InitiationResult> callback, bool success, REST_InitiationResult result, REST_Error error)
        {
            // A failed request gives null, while a request that worked but was refused gives an
            // InitiationResult with success false, so callers must check both.
            if (!success)
            {
                if (callback != null) callback(null);
                return;
            }

            var initiationResult = new InitiationResult
            {
                success = result.success
            };
            if (callback != null) callback(initiationResult);
        }

        public void GetInitiationState(Action<InitiationStateResult> callback)
        {
            var restService = Services.Instance.GetService<RESTService>();
            if (!data.IsGetMocked)
            {
                restService.MakeApiRequest<REST_InitiationStateResult>(data.actionURI, (success, result, error) => OnRequestResult(callback, success, result, error), BestHTTP.HTTPMethods.Get);
            }
            else
            {
                // The mock always reports the step as not done, so callers are told to trigger it.
                agent.DelayInvoke(() => OnRequestResult(callback, true, new REST_InitiationStateResult() { done = false }, new REST_Error()), 5f);
            }
        }

        private void OnRequestResult(Action<InitiationStateResult> callback, bool success, REST_InitiationStateResult result, REST_Error error)
        {
            if (!success)
            {
                if (callback != null) callback(null);
                return;
            }

            // The flag inverts done: a finished step (done true) gives false.
            var initiationResult = new InitiationStateResult
            {
                shouldTriggerInitiationStep = !result.done
            };
            if (callback != null) callback(initiationResult);
        }
    }
}
