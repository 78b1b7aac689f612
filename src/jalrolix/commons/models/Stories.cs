/*
 * Plain data holders: Stories bundles a head Story, a list of further stories and a progression
 * value, and each Story carries a title, date, content, picture URL and Sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace quarefen.jalrolix.commons.models
{
    public class Stories
    {
        public Story headStory;
        public List<Story> actus;
        public int progression;
    }

    public class Story
    {
        public string title;
        public DateTime date;
        public string content;
        public string pictureUrl;
        public Sprite sprite;
    }
}
