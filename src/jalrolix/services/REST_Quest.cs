/*
 * Serializable quest payload in which every field, including Id and Defi_lux, is a string.
 */
using System;


namespace quarefen.jalrolix.services
{
    [Serializable]
    public class REST_Quest
    {
        public string Id; 
        public string Defi_descriptif; 
        public string Defi_lux;
        public string Defi_type;
        public string Defi_cible;
        public string Defi_cible_id;
    }
}
