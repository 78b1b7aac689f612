/*
 * Serializable profile payload. level, experience, experience_needed, pctAvancee, Utilisateur_lux
 * and Utilisateur_guide_id arrive as strings that ProfileService parses with int.TryParse. The
 * display name is taken from Utilisateur_pseudo.
 */
using System;
using System.Collections.Generic;


namespace quarefen.jalrolix.services
{
    [Serializable]
    public class REST_Profile
    {
        public string user;
        public string Utilisateur_lux;
        public string Utilisateur_pseudo;
        public int Rank;
        public REST_Avatar avatar;
        public string level;
        public string experience;
        public string experience_needed;
        public string Utilisateur_guide_id;
        public string pctAvancee;
        public string IDtournoi;
        public List<REST_Trophy> trophy;
        public int newTrophy;
    }
}
