/*
 * Base component for player controllers. Init stores the player id, UI, game data and rules engine
 * that subclasses read. Each of the three choices is requested through a callback, so an
 * implementation can answer later.
 */
using System;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.game.rules;
using quarefen.jalrolix.game.ui;
using UnityEngine;

namespace quarefen.jalrolix.game
{
    public abstract class AbstractPlayerManager : MonoBehaviour
    {
        public int PlayerId { get; private set; }
        
        protected GameUIManager gameUI;
        protected RulesEngine rulesEngine;
        protected GameData game;
        

        /// <summary>
        /// Must run before any choice method, because those methods read these fields.
        /// </summary>
        public void Init(int playerId, GameUIManager gameUI, GameData gameData, RulesEngine rulesEngine)
        {
            this.PlayerId = playerId;
            this.gameUI = gameUI;
            this.game = gameData;
            this.rulesEngine = rulesEngine;
        }    

        public abstract void ChooseColor(Action<DeltaColor> onColorChosen);

        public abstract void Attack(Action<AttackEvent> onAttack);
        
        public abstract void ChooseFromGrave(Action<int> chosenDelta);
    }
}
