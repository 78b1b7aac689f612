/*
 * Serializable data holders for the player's own profile, with its avatar, clan, collection, decks
 * and progression counters, and for the Trophy entries it lists; neither class holds any logic.
 */
using System;
using System.Collections.Generic;

namespace quarefen.jalrolix.commons.models
{
    [Serializable]
    public class Trophy
    {
        public int id;
        public string title;
        public string description;
        public int points;
        public DateTime obtentionDate;
    }

    [Serializable]
    public class Profile
    {
        public bool isDemoProfile;
        public string login;
        public string user;
        public HubyAvatar avatar;
        public HubyClanData clan;
        public Collection collection;
        public List<Deck> decks;
        public int lux;
        public int rank;
        public string idTournoi;
        public int level;
        public int xp;
        public int nextLevelXp;
        public int storyProgression;
        public List<Trophy> trophies;
        /// <summary>
        /// Kept as its own int beside the trophy list; nothing here derives it from that list.
        /// </summary>
        public int unseenTrophies;
    }
}
