/*
 * Drives a computer-controlled player. The color pick and the graveyard pick are random. An attack
 * is chosen by scoring every legal attacker/defender pair with RulesEngine.SimulateAttack and
 * keeping the best one. Attack wraps the turn in gameUI.PlayerStartAttack and PlayerEndAttack, and
 * hands its choice back through the callback only after a two-second delay.
 */
using System;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.game.rules;
using quarefen.jalrolix.game.ui;
using quarefen.tools;
using UnityEngine;

namespace quarefen.jalrolix.game
{
    public class AIPlayerManager : AbstractPlayerManager
    {
        public override void ChooseColor(Action<DeltaColor> onColorChosen)
        {
            // Random.Range with int bounds excludes the upper bound, so the value cast to
            // DeltaColor is 1, 2 or 3.
            if(onColorChosen != null) onColorChosen((DeltaColor)(UnityEngine.Random.Range(1, 4)));
        }

        public override void Attack(Action<AttackEvent> onAttack)
        {
            gameUI.PlayerStartAttack(PlayerId);
            RulesEngine.AttackOptions attackOptions = rulesEngine.GetAttackOptions(PlayerId, game);
            Kilogger.Debug("AI :: AI is deciding what to play");
            int bestScore = Int32.MinValue;
            AttackEvent choice = null;
            foreach(var possibilities in attackOptions.targetsForAttacker)
            {
                // Options are keyed by delta, so each key and each target is mapped back to the
                // stack whose top card it is: the attacker on this player's side, the defender on
                // the other side.
                DeltaStack attackerStack = game[PlayerId].GetStackOfTopDelta(possibilities.Key);
                foreach(var possibleDefender in possibilities.Value)
                {
                    DeltaStack defenderStack = game.OtherPlayer(PlayerId).GetStackOfTopDelta(possibleDefender);
                    AttackEvent attackEvent = new AttackEvent
                    {
                        attackerStack = attackerStack,
                        defenserStack = defenderStack,
                        playerId = PlayerId
                    };
                    int score = rulesEngine.SimulateAttack(attackEvent, game);
                    // The strict comparison keeps the first pair found among equal scores. If no
                    // options are returned, choice stays null and is passed on as is.
                    if (score > bestScore)
                    {
                        bestScore = score;
                        choice = attackEvent;
                    }
                }
            }
            Kilogger.Debug("AI :: AI have decided");
            MonobehaviourTools.DelayInvoke(this, () =>
                {
                    Kilogger.Debug("AI :: AI played");
                    gameUI.PlayerEndAttack(PlayerId);
                    onAttack(choice);
                }, 2f);
            
        }

        public override void ChooseFromGrave(Action<int> chosenDelta)
        {
            // Picks a uniform index over the graveyard, so the graveyard must hold at least one
            // card.
            int choice = UnityEngine.Random.Range(0, game[PlayerId].graveyard.Count);
            DeltaData deltaFound = game[PlayerId].graveyard[choice];
            if(chosenDelta != null) chosenDelta(deltaFound.delta.Id);
        }
    }
}
