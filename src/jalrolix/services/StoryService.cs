/*
 * Fetches the story feed through RESTService, turns its wire format into the app's Stories model
 * and downloads story pictures on demand. GetStories sends a GET to ActionUri and hands the result
 * to OnRequestResult. That method maps the first bigActu entry to headStory and each actus entry
 * to a Story, then parses the progress percentage. DownloadPicture starts a coroutine through
 * agent that fetches a texture from ImageDownloadRoot plus pictureUrl and stores it as the story's
 * sprite.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services.models;
using quarefen.VSS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace quarefen.jalrolix.services
{

    [CreateAssetMenu(menuName = "Huby/Services/Story Service Data")]
    public class StoryServiceData : ServiceData
    {
        public string ActionUri = "/stories";
        /// <summary>
        /// Joined to pictureUrl by plain concatenation, so the separator must come from this root:
        /// "root/" plus "img/a.png" gives "root/img/a.png".
        /// </summary>
        public string ImageDownloadRoot = "www.stories-host.example/";
    }

    public class StoryService : Service<StoryServiceData>
    {
        /// <summary>
        /// JsonUtility matches public field names to JSON keys, so these names must stay as the
        /// server spells them.
        /// </summary>
        [Serializable]
        public class REST_Stories
        {
            public List<REST_BigStory> bigActu;
            public List<REST_Story> actus;
            public string pctAvancee;
        }

        [Serializable]
        public class REST_BigStory
        {
            public string actualite_titre;
            public string actualite_date_publication;
            public string actualite_contenu;
            public string imageUrlFirstOnApp;
        }

        [Serializable]
        public class REST_Story
        {
            public string actualite_titre;
            public string actualite_date_publication;
            public string actualite_contenu;
            public string imageUrlOnApp;
        }

        protected override void DoInit()
        {
            
        }

        public void GetStories(Action<Stories> callback)
        {
            RESTService restService = Services.Instance.GetService<RESTService>();
            // Uses the GET overload, so the request carries the token currently held by
            // RESTService.
            restService.MakeApiRequest<REST_Stories>
                (data.ActionUri
                , (success, result, error) =>
                {
                    OnRequestResult(callback, success, result, error);
                });
        }

        private void OnRequestResult(Action<Stories> callback, bool success, REST_Stories result, REST_Error error)
        {
            // On failure the callback gets null, not an empty Stories.
            if (!success)
            {
                if (callback != null)
                {
                    callback(null);
                }
                return;
            }
            Stories stories = new Stories();
            stories.actus = new List<Story>();

            Story bigStory = null;
            //Construct the head story
            if (result.bigActu.Count > 0)
            {
                REST_BigStory story = result.bigActu[0];
                bigStory = new Story
                {
                    content = story.actualite_contenu,
                    date = DateTime.ParseExact(story.actualite_date_publication, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    title = story.actualite_titre,
                    pictureUrl = story.imageUrlFirstOnApp
                };
            }
            stories.headStory = bigStory;
           
            Story story2 = null;
            foreach (var story in result.actus)
            {
                story2 = new Story
                {
                    content = story.actualite_contenu,
                    date = DateTime.ParseExact(story.actualite_date_publication, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    title = story.actualite_titre,
                    pictureUrl = story.imageUrlOnApp
                };
                stories.actus.Add(story2);
            }

            int percent = 0;
            // TryParse leaves 0 on failure: "42" gives 42, while "42.5" or null give 0.
            int.TryParse(result.pctAvancee, out percent);
            stories.progression = percent;
            if (callback != null)
            {
                callback(stories);
            }
        }

        public void DownloadPicture(Action<Story> callback, Story story)
        {
            Kilogger.Info("STORY SERVICE :: DOWNLOAD PICTURE " + this.data.ImageDownloadRoot + story.pictureUrl);
            // An empty pictureUrl returns the story at once with its sprite untouched. A null
            // pictureUrl is not equal to string.Empty and still goes on to a download.
            if (story.pictureUrl == string.Empty)
            {
                if (callback != null)
                {
                    callback(story);
                }
                return;
            }
            agent.StartCoroutine(GetSprite(story, callback));
        }

        IEnumerator GetSprite(Story story, Action<Story> callback)
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(this.data.ImageDownloadRoot + story.pictureUrl);
            yield return www.SendWebRequest();

            // On a network or HTTP error only the error is logged and the callback is not invoked.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                // Uses the whole texture with a centred pivot.
                story.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                if (callback != null)
                {
                    callback(story);
                }
            }
            // Runs after both branches and releases the request's resources.
            www.Dispose();
        }
    }
}
