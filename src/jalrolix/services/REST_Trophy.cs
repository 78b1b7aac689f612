/*
 * Serializable trophy payload. Points and obtention date arrive as strings and are parsed with
 * int.TryParse and an exact date format.
 */
using System;


namespace quarefen.jalrolix.services
{
    [Serializable]
    public class REST_Trophy
    {
        public int Utilisateurstrophee_trophee_id;
        public string UtilisateursTropheeTitre;
        public string UtilisateursTropheeMessage;
        public string UtilisateursTropheePoints;
        public string Utilisateurstrophee_obtention;
    }
}
