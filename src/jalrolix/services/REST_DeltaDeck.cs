/*
 * Serializable card entry carrying the two card ids, a demo flag and an X/Y position.
 */
using System;


namespace quarefen.jalrolix.services
{

    [Serializable]
    public class REST_DeltaDeck
    {
        public int id;
        public int Carte_woky_id;
        public int Carte_bonus_id;
        public int positionX;
        public int positionY;
        public bool Carte_demo;
    }
}
