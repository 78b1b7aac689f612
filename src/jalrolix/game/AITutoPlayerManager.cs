/*
 * Tutorial opponent with the same random color and graveyard picks and the same score-based attack
 * search as the regular AI. A fixed right-against-right attack replaces the search when the second
 * player's right stack has two or more cards. Whichever attack is chosen is delivered to the
 * callback two seconds later, and gameUI is told when the turn starts and when it ends.
 */
using quarefen.jalrolix.game.rules;
using System;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.game.ui;
using quarefen.tools;
using UnityEngine;

namespace quarefen.jalrolix.game
{
    public class AITutoPlayerManager : AbstractPlayerManager
    {
        private int attackNumber = 0;
        public override void ChooseColor(Action<DeltaColor> onColorChosen)
        {
            if(onColorChosen != null) onColorChosen((DeltaColor)(UnityEngine.Random.Range(1, 4)));
        }

        public override void Attack(Action<AttackEvent> onAttack)
        {
            attackNumber++;
            gameUI.PlayerStartAttack(PlayerId);
            // Attack options are fetched even when the fixed attack is used, but they are only
            // read in the else branch.
            RulesEngine.AttackOptions attackOptions = rulesEngine.GetAttackOptions(PlayerId, game);
            Debug.Log("IA :: IA is deciding what to play");
            int bestScore = Int32.MinValue;
            AttackEvent choice = null;
            // When secondPlayer's right stack holds at least two cards, right always attacks
            // right, skipping the scoring of the attack options.
            if (game.secondPlayer.RightStack.Count >= 2)
            {
                // The condition reads game.secondPlayer directly, whatever PlayerId is.
                choice = new AttackEvent()
                {
                    attackerStack = DeltaStack.RightStack,
                    defenserStack = DeltaStack.RightStack,
                    playerId = PlayerId
                };
            }
            else
            {
                foreach (var possibilities in attackOptions.targetsForAttacker)
                {
                    DeltaStack attackerStack = game[PlayerId].GetStackOfTopDelta(possibilities.Key);
                    foreach (var possibleDefender in possibilities.Value)
                    {
                        DeltaStack defenderStack = game.OtherPlayer(PlayerId).GetStackOfTopDelta(possibleDefender);
                        AttackEvent attackEvent = new AttackEvent
                        {
                            attackerStack = attackerStack,
                            defenserStack = defenderStack,
                            playerId = PlayerId
                        };
                        int score = rulesEngine.SimulateAttack(attackEvent, game);
                        // Ties keep the first pair in iteration order, and with no options choice
                        // remains null.
                        if (score > bestScore)
                        {
                            bestScore = score;
                            choice = attackEvent;
                        }
                    }
                }    
            }
            
            Debug.Log("IA :: IA have decided");
            
            // The decision is made at once, but PlayerEndAttack and onAttack run two seconds
            // later. onAttack is called without a null check, so it must be supplied.
            MonobehaviourTools.DelayInvoke(this, () =>
                {
                    Debug.Log("IA :: IA played");
                    gameUI.PlayerEndAttack(PlayerId);
                    onAttack(choice);
                }, 2f);
            
        }

        public override void ChooseFromGrave(Action<int> chosenDelta)
        {
            // Uniform random index over the graveyard, which must hold at least one card.
            int choice = UnityEngine.Random.Range(0, game[PlayerId].graveyard.Count);
            DeltaData deltaFound = game[PlayerId].graveyard[choice];
            if(chosenDelta != null) chosenDelta(deltaFound.delta.Id);
        }
    }
}
