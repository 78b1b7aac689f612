/*
 * Fills one news row with a story's title, its content, and the date prefixed with "posté le" in
 * dd/MM/yy format. If the story has no sprite yet but has a picture URL, it shows the loader and
 * asks StoryService to download the picture. The row is finished in OnPictureDownloaded.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services;
using quarefen.VSS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class ActuRowManager : MonoBehaviour
    {
        [SerializeField] private GameObject loader;
        [SerializeField] private Image actuImg;
        [SerializeField] private TextMeshProUGUI actuHeader;
        [SerializeField] private TextMeshProUGUI actuContent;
        [SerializeField] private TextMeshProUGUI postedOn;

        public void SetActu(Story story)
        {
            actuHeader.text = story.title;
            actuContent.text = story.content;
            postedOn.text = "posté le " + story.date.ToString("dd/MM/yy");

            // The early return leaves the loader showing until the download callback hides it.
            if(story.sprite == null && story.pictureUrl != null)
            {
                loader.SetActive(true);
                StoryService ss = Services.Instance.GetService<StoryService>();
                ss.DownloadPicture(OnPictureDownloaded, story);
                return;
            }
            // A story with neither a sprite nor a URL keeps whatever image the template had, and
            // only the loader is hidden.
            if (story.sprite != null)
            {
                actuImg.sprite = story.sprite;
            }
            loader.SetActive(false);
        }

        private void OnPictureDownloaded(Story story)
        {
            actuImg.sprite = story.sprite;
            loader.SetActive(false);
        }
    }
}
