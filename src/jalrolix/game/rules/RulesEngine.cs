/*
 * Runs a two-player card duel as a state machine over a GameData passed by ref. CreateGame builds
 * the starting data in Setup. The setup event tosses for the first attacker and picks the game
 * color. Attack events then compare the two top cards' attack values in the current color, move
 * the losers to the graveyard and resolve a bonus revealed on the next card down. A bonus that
 * needs a choice parks the game in a wait state until the matching bonus event arrives, and that
 * event hands the turn to nextAttackingPlayer. SimulateAttack and GetAttackOptions read the same
 * rules, leaving the stacks as they found them, to score moves and to list targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using quarefen.VSS.services;
using UnityEngine.SceneManagement;
using quarefen.jalrolix.commons.models;
using quarefen.VSS;
using quarefen.jalrolix.game.ui;
using quarefen.jalrolix.commons.ui;

namespace quarefen.jalrolix.game.rules {
    /// <summary>
    /// Has no instance fields, so every method works only on the GameData it is handed.
    /// </summary>
    public class RulesEngine : MonoBehaviour {

        /// <summary>
        /// Result of the setup event: the toss outcome, the chosen game color (None while the color
        /// waits for a player's input) and the player who attacks first.
        /// </summary>
        public class GameSetupData {
            public bool tossResult;
            public DeltaColor deltaColor;
            public int firstPlayerId;
        }

        /// <summary>
        /// Outcome of one attack for the caller to show: which side lost, the ids of the two
        /// fighting cards, the ids of the cards now on top of the losing stacks, and every bonus
        /// resolved on the way, Bomb chains included.
        /// </summary>
        public class AttackData {
            public FightResult fightResult;

            public int deltaAttackerId;
            public int deltaDefenderId;

            /// <summary>
            /// Stays null when that side did not lose, or when its loss emptied the stack.
            /// </summary>
            public int? nextDeltaAttackerId;
            public int? nextDeltaDefenderId;

            public List<BonusResolutionData> resolvedBonuses = new List<BonusResolutionData>();
        }

        /// <summary>
        /// One resolved bonus: who held it, what it was and the card it hit. Only Bomb fills
        /// nextDeltaId and nextTargetDeltaId, with the ids now on top of the holder's stack and of
        /// the bombed stack.
        /// </summary>
        public class BonusResolutionData {
            public int? nextDeltaId;
            public int bonusHolderDeltaId;
            public int bonusHolderPlayerId;
            public BonusData resolvedBonus;

            public DeltaData targetDelta;
            public int? nextTargetDeltaId;
        }

        public class AttackOptions {
            /// <summary>
            /// Keyed by the id of each top card of the player to move, mapping to the ids of the
            /// opposing top cards it may attack.
            /// </summary>
            public Dictionary<int, HashSet<int>> targetsForAttacker;
        }

        /// <summary>
        /// Names the side that won: Attack means the defender's card died, Defense means the
        /// attacker's card died, and Draw means both died.
        /// </summary>
        public enum FightResult {
            Draw = 0,
            Attack = 1,
            Defense = 2,
        }

        /// <summary>
        /// Both players start with empty graveyards and the decks from their settings. The game has
        /// no color and currentPlayerId 0 until the setup event runs.
        /// </summary>
        public GameData CreateGame(PlayerSettings firstPlayerSettings, PlayerSettings secondPlayerSettings) {

            Kilogger.Info("RULES ENGINE :: CREATING GAME");

            PlayerData firstPlayerData = new PlayerData {
                playerId = firstPlayerSettings.id,
                graveyard = new List<DeltaData>(),
            };
            firstPlayerData.SetDeck(firstPlayerSettings.deck);

            PlayerData secondPlayerData = new PlayerData {
                playerId = secondPlayerSettings.id,
                graveyard = new List<DeltaData>(),
            };
            secondPlayerData.SetDeck(secondPlayerSettings.deck);

            GameData gameData = new GameData {
                currentColor = DeltaColor.None,
                currentState = GameState.Setup,
                currentPlayerId = 0,
                firstPlayer = firstPlayerData,
                secondPlayer = secondPlayerData
            };

            return gameData;
        }

        /// <summary>
        /// Only valid in Setup. In any other state it returns false and changes nothing in game.
        /// </summary>
        public bool ProcessEvent(SetupGameEvent setupEvent, ref GameData game, out GameSetupData gameSetupData) {

            Kilogger.Info("RULES ENGINE :: PROCESS SETUP EVENT");

            gameSetupData = new GameSetupData();

            if (game.currentState != GameState.Setup) {
                Kilogger.Error("RULES ENGINE :: CANNOT RESOLVE SETUP OUT OF SETUP STATE");
                return false;
            }

            /*
             * SEE IF THE PLAYER 1 PLAYS 
             */
            gameSetupData.tossResult = UnityEngine.Random.value >= 0.5f;
            // Random.value lies in [0,1], so the toss comes out true for about half of the draws.
            // The force flag then overrides it so the first player always starts.
            if (setupEvent.forcePlayer1First) {
                gameSetupData.tossResult = true;
            }

            Kilogger.Debug($"RULES ENGINE :: TOSS RESULT IS {gameSetupData.tossResult}");
            // True gives the turn to firstPlayer, false gives it to secondPlayer.
            game.currentPlayerId = gameSetupData.tossResult ? game.firstPlayer.playerId : game.secondPlayer.playerId;
            gameSetupData.firstPlayerId = game.currentPlayerId;

            Kilogger.Debug($"RULES ENGINE :: FIRST PLAYER IS {gameSetupData.firstPlayerId}");

            /*
            * COLOR SELECTION
            */
            var gameColorsCount = game.GetTopCardsColors();
            // The color counts of the top cards pick the game color. A three-way tie waits for a
            // player's choice. A tie of two colors above the third picks the minority color.
            // Otherwise the strict majority color wins. For example, Blue 2, Red 2, Yellow 1 gives
            // Yellow, while Blue 3, Red 2, Yellow 1 gives Blue.
            if ((gameColorsCount[DeltaColor.Blue] == gameColorsCount[DeltaColor.Red]) && gameColorsCount[DeltaColor.Blue] == gameColorsCount[DeltaColor.Yellow]) {
                Kilogger.Debug($"RULES ENGINE :: NEED AN INPUT TO CHOOSE GAME COLOR");
                gameSetupData.deltaColor = DeltaColor.None;
                // The color is then chosen through SelectColorEvent by the player who does not
                // attack first.
                game.currentState = GameState.WaitColorSelectionInput;
            }
            else if ((gameColorsCount[DeltaColor.Blue] == gameColorsCount[DeltaColor.Red]) && gameColorsCount[DeltaColor.Blue] > gameColorsCount[DeltaColor.Yellow]) {
                gameSetupData.deltaColor = DeltaColor.Yellow;
                game.currentState = GameState.Attack;
            }
            else if ((gameColorsCount[DeltaColor.Red] == gameColorsCount[DeltaColor.Yellow]) && gameColorsCount[DeltaColor.Yellow] > gameColorsCount[DeltaColor.Blue]) {
                gameSetupData.deltaColor = DeltaColor.Blue;
                game.currentState = GameState.Attack;
            }
            else if ((gameColorsCount[DeltaColor.Yellow] == gameColorsCount[DeltaColor.Blue]) && gameColorsCount[DeltaColor.Blue] > gameColorsCount[DeltaColor.Red]) {
                gameSetupData.deltaColor = DeltaColor.Red;
                game.currentState = GameState.Attack;
            }
            else if (gameColorsCount[DeltaColor.Blue] > gameColorsCount[DeltaColor.Red] && gameColorsCount[DeltaColor.Blue] > gameColorsCount[DeltaColor.Yellow]) {
                gameSetupData.deltaColor = DeltaColor.Blue;
                game.currentState = GameState.Attack;
            }
            else if (gameColorsCount[DeltaColor.Red] > gameColorsCount[DeltaColor.Yellow] && gameColorsCount[DeltaColor.Red] > gameColorsCount[DeltaColor.Blue]) {
                gameSetupData.deltaColor = DeltaColor.Red;
                game.currentState = GameState.Attack;
            }
            else if (gameColorsCount[DeltaColor.Yellow] > gameColorsCount[DeltaColor.Blue] && gameColorsCount[DeltaColor.Yellow] > gameColorsCount[DeltaColor.Red]) {
                gameSetupData.deltaColor = DeltaColor.Yellow;
                game.currentState = GameState.Attack;
            }

            Kilogger.Debug($"RULES ENGINE :: GAME COLOR IS {gameSetupData.deltaColor.ToString()}");
            // Copied even when None, so a tie leaves the game without a color until
            // SelectColorEvent arrives.
            game.currentColor = gameSetupData.deltaColor;

            return true;
        }

        /// <summary>
        /// Settles the three-way color tie left by setup and opens the attack phase. The turn owner
        /// set by the toss is not changed.
        /// </summary>
        public bool ProcessEvent(SelectColorEvent resolveGameColor, ref GameData game) {

            Kilogger.Debug($"RULES ENGINE :: PROCESSING SELECT COLOR EVENT");

            if (game.currentState != GameState.WaitColorSelectionInput) {
                Debug.LogError($"RULES ENGINE :: CANNOT SELECT GAME COLOR OUT OF SELECT COLOR STATE");
                return false;
            }

            // The chooser must be the opponent of the toss winner, so the first attacker does not
            // also choose the color.
            if (resolveGameColor.playerId != game.OtherPlayer(game.currentPlayerId).playerId) {
                Debug.LogError($"RULES ENGINE :: THE PLAYER THAT SELECT GAME COLOR AFTER TOSS CANNOT BE THE NEXT ATTACKING PLAYER");
                return false;
            }

            Debug.Log($"RULES ENGINE :: GAME COLOR IS {resolveGameColor.newColor.ToString()}");
            game.currentColor = resolveGameColor.newColor;
            game.currentState = GameState.Attack;

            return true;
        }


        /// <summary>
        /// Scores a candidate attack without making lasting changes. SimulateKillDelta pops each
        /// loser and pushes it back, so nothing reaches the graveyard or the game state. An attack
        /// win scores 6, a draw 2 and a defense win 0. A kill that ends the defender's owner adds
        /// 1000, and one that ends the attacker's owner subtracts 1000. A bonus revealed under the
        /// attacker's lost card adds 1 in a draw and 2 in a defense win. For example, a draw that
        /// reveals an attacker bonus and ends no one scores 3. No CanAttack check is made here.
        /// </summary>
        public int SimulateAttack(AttackEvent attackEvent, GameData game) {

            var attackerDelta = game[attackEvent.playerId][attackEvent.attackerStack];
            var defenderDelta = game.OtherPlayer(attackEvent.playerId)[attackEvent.defenserStack];
            var attackerAttackValue = GetAttackValue(attackerDelta, game.currentColor);
            var defenderAttackValue = GetAttackValue(defenderDelta, game.currentColor);

            /*
             * WINNER AND LOOSER AND DRAW
             */
            BonusData bonusToResolve;
            PlayerData bonusHolderPlayer;
            DeltaStack bonusHolderDeltaStack, otherDeltaStack;
            int moveHeuristicValue = 0;

            if (attackerAttackValue > defenderAttackValue) {
                moveHeuristicValue += 6;
                // ATTACK WIN
                SimulateKillDelta(defenderDelta, out bonusToResolve, out bool ownerKilled, game);
                if (ownerKilled) {
                    moveHeuristicValue += 1000;
                }
                bonusHolderPlayer = defenderDelta.owner;
                bonusHolderDeltaStack = defenderDelta.deltaStack;
                otherDeltaStack = attackerDelta.deltaStack;
            }
            else if (attackerAttackValue == defenderAttackValue) {
                moveHeuristicValue += 2;
                // DRAW
                SimulateKillDelta(attackerDelta, out BonusData refBon1, out bool attackerOwnerKilled, game);
                SimulateKillDelta(defenderDelta, out BonusData refBon2, out bool defenderOwnerKilled, game);

                if (attackerOwnerKilled) {
                    moveHeuristicValue -= 1000;
                }
                if (defenderOwnerKilled) {
                    moveHeuristicValue += 1000;
                }
                if (refBon1 != null) {
                    moveHeuristicValue += 1;
                }

                if (refBon2 == null) { 
                    bonusToResolve = refBon1;
                    bonusHolderPlayer = attackerDelta.owner;
                    bonusHolderDeltaStack = attackerDelta.deltaStack;
                    otherDeltaStack = defenderDelta.deltaStack;
                }

            }
            else {
                moveHeuristicValue += 0;
                // DEFENSE WIN
                SimulateKillDelta(attackerDelta, out bonusToResolve, out bool ownerKilled, game);
                if (ownerKilled) {
                    moveHeuristicValue -= 1000;
                }
                if (bonusToResolve!=null) {
                    moveHeuristicValue += 2;
                }
                bonusHolderPlayer = attackerDelta.owner;
                bonusHolderDeltaStack = attackerDelta.deltaStack;
                otherDeltaStack = defenderDelta.deltaStack;
            }

            return moveHeuristicValue;
        }

        /// <summary>
        /// Works like KillDelta but undoes itself. It pops the top card, reports whether the card
        /// beneath reveals an unused back bonus and whether the owner would lose, then pushes the
        /// same card back. It never sets bonusUsed and never touches the graveyard,
        /// nextAttackingPlayer or the state, so repeated calls give the same answer.
        /// </summary>
        private void SimulateKillDelta(DeltaData delta, out BonusData bonusToResolve, out bool ownerKilled, GameData game) {

            ownerKilled = false;
            bonusToResolve = null;

            var killedDelta = delta.owner.stacks[(int)delta.deltaStack].Pop();
            bool stackEmpty = delta.owner.stacks[(int)delta.deltaStack].Count == 0;

            if (!stackEmpty) {
                var backDelta = delta.owner[delta.deltaStack].delta.Back;
                if (backDelta.Bonus != Bonus.None && !delta.owner[delta.deltaStack].bonusUsed) {
                    bonusToResolve = new BonusData {
                        bonus = backDelta.Bonus,
                        bonusColor = backDelta.Color,
                        bonusValue = backDelta.BonusValue
                    };
                }
            }

            // HasTwoStacksEmpty is read while the card is still popped, so the stack just emptied
            // counts toward it.
            if (stackEmpty && delta.owner.HasTwoStacksEmpty) {
                ownerKilled = true;
            }

            delta.owner.stacks[(int)delta.deltaStack].Push(killedDelta);
        }

        /// <summary>
        /// Applies an attack that CanAttack accepts. The card with the higher GetAttackValue
        /// survives, and equal values kill both cards. Through KillDelta, the owner of the card
        /// that died becomes nextAttackingPlayer. Then at most one revealed bonus is resolved,
        /// unless the game has just ended. If CanAttack rejects the move, it returns false and
        /// leaves game untouched.
        /// </summary>
        public bool ProcessEvent(AttackEvent attackEvent, ref GameData game, out AttackData attackData) {

            attackData = new AttackData();

            if (!CanAttack(attackEvent.playerId, attackEvent.attackerStack, attackEvent.defenserStack, game)) {
                return false;
            }

            var attackerDelta = game[attackEvent.playerId][attackEvent.attackerStack];
            var defenderDelta = game.OtherPlayer(attackEvent.playerId)[attackEvent.defenserStack];

            var attackerAttackValue = GetAttackValue(attackerDelta, game.currentColor);
            var defenderAttackValue = GetAttackValue(defenderDelta, game.currentColor);

            // The ids are read before any kill, because after a kill the indexers return the next
            // cards.
            attackData.deltaAttackerId = attackerDelta.delta.Id;
            attackData.deltaDefenderId = defenderDelta.delta.Id;

            /*
             * WINNER AND LOOSER AND DRAW
             */
            BonusData bonusToResolve;
            PlayerData bonusHolderPlayer;
            DeltaStack bonusHolderDeltaStack, otherDeltaStack;

            if (attackerAttackValue > defenderAttackValue) {
                // ATTACK WIN
                //		SAVE LOOSER DELTA BACK
                attackData.fightResult = FightResult.Attack;
                KillDelta(defenderDelta, out bonusToResolve, ref game);
                //	PICK NEXT DELTA DEFENDER
                if (defenderDelta.owner[defenderDelta.deltaStack] != null) {
                    attackData.nextDeltaDefenderId = defenderDelta.owner[defenderDelta.deltaStack].delta.Id;
                }
                // RESOLVE INSTANT RULE
                //	PICK INSTANT RULE PLAYER
                bonusHolderPlayer = defenderDelta.owner;
                bonusHolderDeltaStack = defenderDelta.deltaStack;
                otherDeltaStack = attackerDelta.deltaStack;
            }
            else if (attackerAttackValue == defenderAttackValue) {
                attackData.fightResult = FightResult.Draw;
                // DRAW
                //		SAVE DELTAS BACK
                KillDelta(attackerDelta, out BonusData refBonus1, ref game);
                KillDelta(defenderDelta, out BonusData refBonus2, ref game);
                // PICK NEXT DELTAS
                if (defenderDelta.owner[defenderDelta.deltaStack] != null) {
                    attackData.nextDeltaDefenderId = defenderDelta.owner[defenderDelta.deltaStack].delta.Id;
                }
                if (attackerDelta.owner[attackerDelta.deltaStack] != null) {
                    attackData.nextDeltaAttackerId = attackerDelta.owner[attackerDelta.deltaStack].delta.Id;
                }

                if (refBonus2 != null) {
                    bonusToResolve = refBonus2;
                    bonusHolderPlayer = defenderDelta.owner;
                    bonusHolderDeltaStack = defenderDelta.deltaStack;
                    otherDeltaStack = attackerDelta.deltaStack;
                }
                else {
                    bonusToResolve = refBonus1;
                    bonusHolderPlayer = attackerDelta.owner;
                    bonusHolderDeltaStack = attackerDelta.deltaStack;
                    otherDeltaStack = defenderDelta.deltaStack;
                }
            }
            else {
                attackData.fightResult = FightResult.Defense;
                // DEFENSE WIN
                //		SAVE LOOSER DELTA BACK
                KillDelta(attackerDelta, out bonusToResolve, ref game);
                //	PICK NEXT DELTA ATTACKER
                if (attackerDelta.owner[attackerDelta.deltaStack] != null) {
                    attackData.nextDeltaAttackerId = attackerDelta.owner[attackerDelta.deltaStack].delta.Id;
                }

                bonusHolderPlayer = attackerDelta.owner;
                bonusHolderDeltaStack = attackerDelta.deltaStack;
                otherDeltaStack = defenderDelta.deltaStack;
            }

            // A kill that emptied a player's last stacks has already set GameOver and made the
            // winner currentPlayerId, so no bonus is resolved after that.
            if (game.currentState == GameState.GameOver) {
                return true;
            }

            if (bonusToResolve != null) {
                ResolveBonus(bonusHolderPlayer, bonusHolderDeltaStack, otherDeltaStack, bonusToResolve, ref attackData, ref game);
            }

            // A bonus that needs input has moved the game to a wait state and given the turn to
            // the holder, and the matching input event hands the turn on later. Otherwise the turn
            // passes now to nextAttackingPlayer, the owner of the last card that died.
            if (game.currentState == GameState.Attack) {
                game.currentPlayerId = game.nextAttackingPlayer;
            }

            return true;
        }

        /// <summary>
        /// First checks the phase, the turn, and that both chosen stacks have a top card. The
        /// attack is then allowed between stacks in the same position, or across positions when the
        /// attacker carries AtqAny or the defender carries AtqedByAny. For example, Left against
        /// Right fails unless one of those two bonuses is present.
        /// </summary>
        public bool CanAttack(int attackerId, DeltaStack attackerStack, DeltaStack defenserStack, GameData game) {
            if (game.currentState != GameState.Attack) {
                Kilogger.Error($"RULES ENGINE :: CANNOT ATTACK OUT OF ATTACK PHASE");
                return false;
            }

            if (attackerId != game.currentPlayerId) {
                Kilogger.Error($"RULES ENGINE :: CANNOT ATTACK OUT OF YOUR TURN");
                return false;
            }

            var attacker = game[attackerId][attackerStack];
            var defenser = game.OtherPlayer(attackerId)[defenserStack];

            // A null from the player indexer is treated as an empty stack.
            if (attacker == null || defenser == null) {
                Kilogger.Error($"RULES ENGINE :: CANNOT ATTACK, ONE OF THE STACKS ARE EMPTY");
                return false;
            }

            if (attackerStack == defenserStack) {
                return true;
            }

            if (attacker.applyedBonuses.Find(b => b.bonus == Bonus.AtqAny) != null) {
                return true;
            }

            if (defenser.applyedBonuses.Find(b => b.bonus == Bonus.AtqedByAny) != null) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The base value is the front's attack in the current game color, or 0 when the color is
        /// None. AtqPlus always adds its bonusValue. AtqPlusColor adds its value only when the
        /// front's own color matches the game color. Find returns only the first applied bonus of
        /// each kind. Example: in a Red game, a Red front with RedAttack 3, AtqPlus 2 and
        /// AtqPlusColor 1 gives 6.
        /// </summary>
        public int GetAttackValue(DeltaData gameDelta, DeltaColor currentGameColor) {
            var attackValue = 0;
            switch (currentGameColor) {
                case DeltaColor.Blue:
                    attackValue += gameDelta.delta.Front.BlueAttack;
                    break;

                case DeltaColor.Red:
                    attackValue += gameDelta.delta.Front.RedAttack;
                    break;

                case DeltaColor.Yellow:
                    attackValue += gameDelta.delta.Front.YellowAttack;
                    break;
            }

            var bonusAtqPlus = gameDelta.applyedBonuses.Find(b => b.bonus == Bonus.AtqPlus);
            var bonusAtqPlusColor = gameDelta.applyedBonuses.Find(b => b.bonus == Bonus.AtqPlusColor);

            if (bonusAtqPlus != null) {
                attackValue += (int) bonusAtqPlus.bonusValue;
            }

            if (bonusAtqPlusColor != null && gameDelta.delta.Front.Color == currentGameColor) {
                attackValue += (int) bonusAtqPlusColor.bonusValue;
            }

            return attackValue;
        }

        /// <summary>
        /// Moves the top card of the delta's stack into its owner's graveyard and records that
        /// owner as nextAttackingPlayer. If a card remains beneath, its back bonus is returned and
        /// marked used, so a later reveal of that same card returns nothing. If the stack is now
        /// empty and HasTwoStacksEmpty holds, the game ends with the other player as
        /// currentPlayerId. FlushBonuses runs after every kill, before the caller applies any newly
        /// revealed bonus.
        /// </summary>
        private void KillDelta(DeltaData delta, out BonusData bonusToResolve, ref GameData game) {

            bonusToResolve = null;

            var killedDelta = delta.owner.stacks[(int)delta.deltaStack].Pop();
            delta.owner.graveyard.Add(killedDelta);

            // when the attacking stack is killed, the defender is the next attacker;
            game.nextAttackingPlayer = delta.owner.playerId;

            bool stackEmpty = delta.owner.stacks[(int)delta.deltaStack].Count == 0;

            if (!stackEmpty) {
                var backDelta = delta.owner[delta.deltaStack].delta.Back;
                if (backDelta.Bonus != Bonus.None && !delta.owner[delta.deltaStack].bonusUsed) {
                    delta.owner[delta.deltaStack].bonusUsed = true;
                    bonusToResolve = new BonusData {
                        bonus = backDelta.Bonus,
                        bonusColor = backDelta.Color,
                        bonusValue = backDelta.BonusValue
                    };
                }
            }

            if (stackEmpty && delta.owner.HasTwoStacksEmpty) {
                game.currentState = GameState.GameOver;
                game.currentPlayerId = game.OtherPlayer(delta.owner.playerId).playerId;
            }

            game.FlushBonuses();
        }

        /// <summary>
        /// Applies a bonus revealed on bonusPlayer's card in bonusStack; otherStack names the
        /// opposing stack of the fight. It appends one BonusResolutionData to attackData for each
        /// bonus it applies. AnyColor and Revive stop in a wait state with the holder to move. The
        /// attack bonuses attach to the holder's card, and AtqedByAny attaches to the opposing top
        /// card. ChangeColor sets the game color at once, and Bomb kills the opposing top card and
        /// may set off a chain.
        /// </summary>
        private void ResolveBonus(PlayerData bonusPlayer, DeltaStack bonusStack, DeltaStack otherStack, BonusData bonusToResolve, ref AttackData attackData, ref GameData game) {

            // The holder ids are read before any kill, so the record names the card that revealed
            // the bonus.
            var bonusHolderDeltaId = bonusPlayer[bonusStack].delta.Id;
            var bonusHolderPlayerId = bonusPlayer.playerId;

            switch (bonusToResolve.bonus) {
                case Bonus.AnyColor:
                    //	SAVE TRIGGERED BONUS ON JUDGE AND RETURN
                    //	SAVE TO BE RESOLVED BONUS COLOR TRIGGER ON JUDGE
                    game.currentState = GameState.WaitAnyColorBonusInput;
                    game.currentPlayerId = bonusPlayer.playerId;

                    attackData.resolvedBonuses.Add(new BonusResolutionData {
                        resolvedBonus = bonusToResolve,
                        bonusHolderDeltaId = bonusHolderDeltaId,
                        bonusHolderPlayerId = bonusHolderPlayerId
                    });

                    break;

                case Bonus.AtqPlus:
                case Bonus.AtqPlusColor:
                case Bonus.AtqAny:
                    //	APPLY THE BONUS ON BONUS HOLDER DELTA
                    bonusPlayer[bonusStack].applyedBonuses.Add(bonusToResolve);

                    attackData.resolvedBonuses.Add(new BonusResolutionData {
                        resolvedBonus = bonusToResolve,
                        targetDelta = bonusPlayer[bonusStack],
                        bonusHolderDeltaId = bonusHolderDeltaId,
                        bonusHolderPlayerId = bonusHolderPlayerId
                    });

                    break;

                case Bonus.AtqedByAny:
                    //	APPLY THE BONUS ON THE OTHER DECK TOP CARD
                    var otherDeck = game.OtherPlayer(bonusPlayer.playerId);
                    // If the opposing stack is empty, the bonus is dropped and nothing is
                    // recorded.
                    var otherBack = otherDeck[otherStack];
                    if (otherBack != null) {
                        otherBack.applyedBonuses.Add(bonusToResolve);

                        attackData.resolvedBonuses.Add(new BonusResolutionData {
                            resolvedBonus = bonusToResolve,
                            targetDelta = otherBack,
                            bonusHolderDeltaId = bonusHolderDeltaId,
                            bonusHolderPlayerId = bonusHolderPlayerId
                        });
                    }
                    break;

                case Bonus.Bomb:
                    //	KILL THE OTHER DECK TOP CARD
                    var otherDeck2 = game.OtherPlayer(bonusPlayer.playerId);
                    var otherBack2 = otherDeck2[otherStack];
                    if (otherBack2 != null) {
                        // The bombed card's owner becomes nextAttackingPlayer, and this kill may
                        // itself end the game or reveal another bonus.
                        KillDelta(otherBack2, out BonusData rule, ref game);
                        var nextTargetBonusHolder = game.OtherPlayer(bonusPlayer.playerId)[otherStack];
                        int? nextTargetBonusHolderId = null;
                        if (nextTargetBonusHolder != null) {
                            nextTargetBonusHolderId = nextTargetBonusHolder.delta.Id;
                        }

                        attackData.resolvedBonuses.Add(new BonusResolutionData {
                            resolvedBonus = bonusToResolve,
                            targetDelta = otherBack2,
                            bonusHolderDeltaId = bonusHolderDeltaId,
                            bonusHolderPlayerId = bonusHolderPlayerId,
                            nextDeltaId = bonusPlayer[bonusStack].delta.Id,
                            nextTargetDeltaId = nextTargetBonusHolderId
                        });

                        if (rule != null) {
                            // A bonus revealed under the bombed card is resolved with the roles
                            // swapped, so a Bomb there can strike back at bonusStack. Each step
                            // removes a card and uses up a bonus, so the chain is finite.
                            ResolveBonus(game.OtherPlayer(bonusPlayer.playerId), otherStack, bonusStack, rule, ref attackData, ref game);
                        }
                    }
                    break;

                case Bonus.ChangeColor:
                    //	CHANGE GAME COLOR AND CONTINUE TURN
                    game.currentColor = bonusToResolve.bonusColor;

                    attackData.resolvedBonuses.Add(new BonusResolutionData {
                        resolvedBonus = bonusToResolve,
                        bonusHolderDeltaId = bonusHolderDeltaId,
                        bonusHolderPlayerId = bonusHolderPlayerId,
                        targetDelta = bonusPlayer[bonusStack]
                    });
                    break;

                case Bonus.Revive:
                    // No card moves yet; the holder picks a graveyard card through
                    // BonusReviveDeltaEvent.
                    game.currentState = GameState.WaitReviveBonusInput;
                    game.currentPlayerId = bonusPlayer.playerId;

                    attackData.resolvedBonuses.Add(new BonusResolutionData {
                        resolvedBonus = bonusToResolve,
                        targetDelta = bonusPlayer[bonusStack],
                        bonusHolderDeltaId = bonusHolderDeltaId,
                        bonusHolderPlayerId = bonusHolderPlayerId
                    });
                    break;
            }
        }

        /// <summary>
        /// Completes a Revive bonus. The holder picks one of their graveyard cards by id, and it
        /// goes on top of targetStack whether that stack is empty or not. Then the attack phase
        /// resumes with nextAttackingPlayer to move.
        /// </summary>
        public bool ProcessEvent(BonusReviveDeltaEvent reviveEvent, ref GameData game) {

            if (game.currentState != GameState.WaitReviveBonusInput) {
                Kilogger.Error($"RULES ENGINE :: CANNOT REVIVE BONUS SELECTION NOT EXPECTED");
                return false;
            }

            if (game.currentPlayerId != reviveEvent.playerId) {
                Kilogger.Error($"RULES ENGINE :: THIS IS NOT YOUR TURN");
                return false;
            }

            var revive = game[reviveEvent.playerId].graveyard.Find(d => d.delta.Id == reviveEvent.deltaId);
            if (revive == null) {
                Kilogger.Error($"RULES ENGINE :: THE DELTA CHOSEN TO BE REVIVED WAS NOT FOUND IN GRAVEYARD");
                return false;
            }

            game[reviveEvent.playerId].graveyard.Remove(revive);
            game[reviveEvent.playerId].stacks[(int)reviveEvent.targetStack].Push(revive);
            // deltaStack must follow the move, since later kills use it to find the card's stack.
            revive.deltaStack = reviveEvent.targetStack;
            game.currentState = GameState.Attack;
            game.currentPlayerId = game.nextAttackingPlayer;
            return true;
        }

        /// <summary>
        /// Completes an AnyColor bonus: the holder sets the game color, then the turn passes to
        /// nextAttackingPlayer as it does after any attack.
        /// </summary>
        public bool ProcessEvent(BonusSelectColorEvent colorEvent, ref GameData game) {

            if (game.currentState != GameState.WaitAnyColorBonusInput) {
                Kilogger.Error($"RULES ENGINE :: CANNOT USE BONUS OUT OF BONUS PHASE");
                return false;
            }

            if (game.currentPlayerId != colorEvent.playerId) {
                Kilogger.Error($"RULES ENGINE :: THIS IS NOT YOUR TURN");
                return false;
            }

            game.currentColor = colorEvent.newColor;
            game.currentState = GameState.Attack;
            game.currentPlayerId = game.nextAttackingPlayer;

            return true;
        }

        /// <summary>
        /// Lists legal targets for the player to move, using the same rules as CanAttack. Any other
        /// player gets an empty map. The first pass gives each top card its same-position target,
        /// plus all opposing top cards when it carries AtqAny. The second pass adds every opposing
        /// top card carrying AtqedByAny to all of the mover's top cards. The HashSet drops repeats
        /// when several rules allow the same target.
        /// </summary>
        public AttackOptions GetAttackOptions(int playerId, GameData game) {
            AttackOptions options = new AttackOptions {
                targetsForAttacker = new Dictionary<int, HashSet<int>>()
            };

            if (playerId != game.currentPlayerId) {
                return options;
            }

            var attackerPlayer = game[game.currentPlayerId];
            var defenderPlayer = game.OtherPlayer(game.currentPlayerId);

            foreach (var attackerDeltaStack in attackerPlayer.stacks) {
                if (attackerDeltaStack.Count == 0) {
                    continue;
                }

                var attackerDeltaBack = attackerDeltaStack.Peek();

                // Every top card gets a key even when it has no target, so the second pass can
                // index by it.
                options.targetsForAttacker[attackerDeltaBack.delta.Id] = new HashSet<int>();

                if (attackerDeltaBack.applyedBonuses.Find(b => b.bonus == Bonus.AtqAny) != null) { //CHECK IF ATTACKER HAS THE BONUS AND CAN ATTACK ANYONE
                    if (defenderPlayer[DeltaStack.LeftStack] != null) {
                        options.targetsForAttacker[attackerDeltaBack.delta.Id].Add(defenderPlayer[DeltaStack.LeftStack].delta.Id);
                    }
                    if (defenderPlayer[DeltaStack.MiddleStack] != null) {
                        options.targetsForAttacker[attackerDeltaBack.delta.Id].Add(defenderPlayer[DeltaStack.MiddleStack].delta.Id);
                    }
                    if (defenderPlayer[DeltaStack.RightStack] != null) {
                        options.targetsForAttacker[attackerDeltaBack.delta.Id].Add(defenderPlayer[DeltaStack.RightStack].delta.Id);
                    }
                }

                var defenderDeltaBack = game.OtherPlayer(playerId)[attackerDeltaBack.deltaStack];
                if (defenderDeltaBack != null) { //CHECK IF DEFENDER IS NOT NULL AND ADD TO THE AVAILABLE TARGETS
                    options.targetsForAttacker[attackerDeltaBack.delta.Id].Add(defenderDeltaBack.delta.Id);
                }
            }

            foreach (var defenserDeltaStack in game.OtherPlayer(game.currentPlayerId).stacks) {
                if (defenserDeltaStack.Count == 0) {
                    continue;
                }

                var defenserDeltaBack = defenserDeltaStack.Peek();

                // CHECK IF DEFENDER HAS ATQBYANY BONUS
                if (defenserDeltaBack.applyedBonuses.Find(b => b.bonus == Bonus.AtqedByAny) != null) {
                    if (attackerPlayer[DeltaStack.LeftStack] != null) {
                        // These keys exist because the first pass created one for each non-empty
                        // stack of the same player.
                        options.targetsForAttacker[attackerPlayer[DeltaStack.LeftStack].delta.Id].Add(defenserDeltaBack.delta.Id);
                    }
                    if (attackerPlayer[DeltaStack.MiddleStack] != null) {
                        options.targetsForAttacker[attackerPlayer[DeltaStack.MiddleStack].delta.Id].Add(defenserDeltaBack.delta.Id);
                    }
                    if (attackerPlayer[DeltaStack.RightStack] != null) {
                        options.targetsForAttacker[attackerPlayer[DeltaStack.RightStack].delta.Id].Add(defenserDeltaBack.delta.Id);
                    }
                }
            }

            return options;
        }
    }
}
