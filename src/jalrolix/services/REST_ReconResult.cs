/*
 * REST_ReconResult is the serialized scan reply. ReconResult is the model ReconService builds from
 * it, with the card resolved to a Delta and the trophies converted.
 */
using System;
using System.Collections.Generic;


namespace quarefen.jalrolix.services
{
    [Serializable]

    public class REST_ReconResult
    {
        public bool is_quest;
        public int lux;
        public List<string> quest;
        public REST_Delta card;
        public string error_description;
        public List<REST_Trophy> trophy;
    }

    public class ReconResult
    {
        public int lux;
        public commons.models.Delta delta;
        public List<string> quest;
        /// <summary>
        /// Null on a full success. Otherwise it holds the transport or server error text.
        /// </summary>
        public string error;
        public List<commons.models.Trophy> trophies;
    }
}
