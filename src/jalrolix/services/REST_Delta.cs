/*
 * Serializable card payload. ReconService indexes its deltas with Carte_woky_id, Carte_bonus_id,
 * Carte_demo.
 */
using System;


namespace quarefen.jalrolix.services
{
    [Serializable]
    public class REST_Delta
    {
        public int Id;
        public int Carte_woky_id;
        public int Carte_bonus_id;
        public bool Carte_demo;
    }
}
