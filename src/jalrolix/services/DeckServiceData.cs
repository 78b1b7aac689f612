/*
 * Unity asset, made from the Huby/Services menu, that holds a Deltas reference and two relative
 * request paths, /collections and /decks by default.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.initiation.ui;
using quarefen.jalrolix.services.models;
using quarefen.VSS;
using UnityEngine;

namespace quarefen.jalrolix.services
{
    [CreateAssetMenu(menuName = "Huby/Services/Deck Service Data")]
    public class DeckServiceData : ServiceData
    {
        public Deltas deltas;
        public string collectionActionUri = "/collections";
        public string decksActionUri = "/decks";
    }
}
