/*
 * Payloads built by GameManager and the player managers for RulesEngine.ProcessEvent. The base
 * holds the acting playerId, and each subclass adds only the data its event needs.
 */
using quarefen.jalrolix.commons.models;
using UnityEngine;

namespace quarefen.jalrolix.game.rules
{
    [SerializeField]
    public abstract class GameEvent
    {
        public int playerId;
    }

    public class SetupGameEvent : GameEvent
    {
        /// <summary>
        /// Set from GameManager's tutorial flag.
        /// </summary>
        public bool forcePlayer1First;
    }

    public class AttackEvent : GameEvent
    {
        public DeltaStack attackerStack;
        public DeltaStack defenserStack;
    }

    public class SelectColorEvent : GameEvent
    {
        public DeltaColor newColor;
    }

    public class BonusSelectColorEvent : GameEvent
    {
        public DeltaColor newColor;
    }

    public class BonusReviveDeltaEvent : GameEvent
    {
        public int deltaId;
        public DeltaStack targetStack;
    }
}
