/*
 * Turns local UI input into player decisions for GameManager. Each override opens a GameUIManager
 * chooser and returns the result through the callback, using the gameUI, game and rulesEngine
 * given to Init.
 */
using System;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.game.core;
using quarefen.jalrolix.game.rules;
using quarefen.tools;
using UnityEngine;

namespace quarefen.jalrolix.game
{
    public class LocalPlayerManager : AbstractPlayerManager
    {
        public override void ChooseColor(Action<DeltaColor> onColorChosen)
        {
            gameUI.ShowColorChooser(onColorChosen);
        }

        /// <summary>
        /// Opens the attack panel, lets the engine's AttackOptions limit which deltas can be
        /// picked, and turns the chosen top-delta ids into this player's stack and the opponent's
        /// stack.
        /// </summary>
        public override void Attack(Action<AttackEvent> onAttack)
        {
            gameUI.ShowAttackPanel(() =>
            {
                gameUI.PlayerStartAttack(PlayerId);
                RulesEngine.AttackOptions attackOptions = rulesEngine.GetAttackOptions(PlayerId, game);
                gameUI.InteractableAttackPhase(PlayerId, attackOptions, (attackerId, defenserId) =>
                {
                    // With no onAttack callback, the pick is dropped and PlayerEndAttack is not
                    // called.
                    if (onAttack != null)
                    {
                        gameUI.PlayerEndAttack(PlayerId);
                        DeltaStack attackerStack = game[PlayerId].GetStackOfTopDelta(attackerId);
                        DeltaStack defenserStack = game.OtherPlayer(PlayerId).GetStackOfTopDelta(defenserId);
                        onAttack(new AttackEvent()
                        {
                            playerId = PlayerId,
                            attackerStack = attackerStack,
                            defenserStack = defenserStack
                        });
                    }
                });
            });
        }

        public override void ChooseFromGrave(Action<int> onDeltaChosen)
        {
            gameUI.ChooseFromGraveyard(PlayerId, onDeltaChosen);
        }

    }
}
