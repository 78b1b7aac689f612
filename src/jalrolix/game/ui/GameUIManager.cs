/*
 * Drives the board display for a two-player match by sending each game event to the right player's
 * GameFieldUI and to the shared panels: coin toss, colour chooser, popups and tutorial. A player
 * id is resolved through the private indexer, which matches it against each field's PlayerId and
 * throws for an unknown id. OtherPlayer picks the opposite field. Each public method taking an
 * Action calls it when the animation it starts reaches a set point, often after a fixed delay, so
 * the caller can sequence turns, attacks and bonuses step by step. Init must run first, because
 * the fields' PlayerIds come from it.
 */
using UnityEngine;
using quarefen.tools;
using quarefen.jalrolix.commons.models;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using quarefen.jalrolix.ui;
using quarefen.jalrolix.game.ui.tuto;

namespace quarefen.jalrolix.game.ui
{
    public class GameUIManager : MonoBehaviour
    {
        /// <summary>
        /// The first field is the one whose colour resolution signals completion. The second is the
        /// field that Hide2StacksOpponent and ShowOpponentStacks always act on.
        /// </summary>
        [SerializeField] private GameFieldUI firstPlayerGameField;
        [SerializeField] private GameFieldUI secondPlayerGameField;
        [SerializeField] private TurnIndicator turnIndicator;
        [SerializeField] private TossGraphic toss;
        [SerializeField] private Image yourTurnImage;
        [SerializeField] private ColorChooserPanel colorChooserPanel;
        [SerializeField] private VSS.defaults.PopupView gamePopup;
        [SerializeField] private VSS.defaults.PopupView classicPopupTemplate;
        [SerializeField] Button quitDemoButton;
        [SerializeField] TutoGameUI tutoGameUI;
        [SerializeField] Button bonusHelp;

        /// <summary>
        /// Sets up both fields and the coin for the toss. The rules and quit buttons' listeners are
        /// cleared first so repeated Init calls do not stack handlers.
        /// </summary>
        public void Init(PlayerSettings firstPlayer, PlayerSettings secondPlayer)
        {
            firstPlayerGameField.Init(firstPlayer);
            secondPlayerGameField.Init(secondPlayer);
            toss.SetCoin(firstPlayer, secondPlayer);
            bonusHelp.onClick.RemoveAllListeners();
            bonusHelp.onClick.AddListener(() =>
            {
                UtilsManager.Instance.ShowRules();
            });
            quitDemoButton.transform.parent.gameObject.SetActive(true);
            quitDemoButton.onClick.RemoveAllListeners();
            // Opens a confirmation dialog. Only a yes answer marks the game tutorial as completed
            // in PlayerPrefs, saves it and reopens the game; a no answer does nothing.
            quitDemoButton.onClick.AddListener(() =>
            {
                VSS.defaults.PopupView popup = UtilsManager.Instance.CreatePopup();
                VSS.defaults.PopupViewData popupData = new VSS.defaults.PopupViewData() { message = "Quitter la partie ?", noText = "Non", yesText = "Oui", popupType = VSS.defaults.PopupType.dialog };
                popup.Prepare(popupData);
                popup.Show((back) => 
                {
                    if (back)
                    {
                        PlayerPrefs.SetInt(GameTutoKeys.COMPLETED_GAME_TUTO, 1);
                        PlayerPrefs.Save();
                        ApplicationManager.Instance.OpenGame();
                    }
                }, ()=> { });
            });
        }

        /// <summary>
        /// Ends the other field's turn before starting this player's, then calls back after one
        /// second. OtherPlayer maps any id that is not the first field's to the first field, so an
        /// unknown id ends the first field's turn before the indexer throws.
        /// </summary>
        public void ChangePlayer(int playerId, Action callback)
        {
            Kilogger.Debug("GAME UI FLIP DELTAS :: CHANGE PLAYER TO  : " + playerId);
            OtherPlayer(playerId).PlayerEndTurn();
            this[playerId].PlayerStartTurn();
            MonobehaviourTools.DelayInvoke(this, callback, 1f);
        }

        public void PlayTossAnimation(bool result, Action callback)
        {
            toss.LaunchToss(result, callback);
        }

        public void ShowColorChooser(Action<commons.models.DeltaColor> onColorChosen)
        {
            colorChooserPanel.Show(onColorChosen);
        }

        public void ChangeGameColor(commons.models.DeltaColor currentColor, Action callback)
        {
            StartCoroutine(ChangeGameColorCoroutine(currentColor, callback));
        }

        /// <summary>
        /// Stacks on both fields recolour first. After 1.5 seconds every card on both fields
        /// rotates to the colour, and the callback follows one second later. That is 2.5 seconds of
        /// scaled time, so a changed Time.timeScale stretches it.
        /// </summary>
        private IEnumerator ChangeGameColorCoroutine(commons.models.DeltaColor currentColor, Action callback)
        {
            firstPlayerGameField.ChangeColor(currentColor);
            secondPlayerGameField.ChangeColor(currentColor);
            yield return new WaitForSeconds(1.5f);
            RotateDeltasToColor(currentColor);
            yield return new WaitForSeconds(1);
            if(callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// All returned cards animate together, and only the last one carries the callback. With
        /// three cards, index 2 gets it and indexes 0 and 1 get an empty action. An empty list
        /// calls back immediately.
        /// </summary>
        public void FlipRemainingDeltas(Action callback)
        {
            List<GameDeltaUI> unflippedDeltas = GetUnflippedDeltas();
            if(unflippedDeltas.Count == 0)
            {
                if(callback != null)
                {
                    callback();
                }
            }
            else
            {
                for(int i = 0; i < unflippedDeltas.Count; i++)
                {
                    if(i == unflippedDeltas.Count - 1)
                    {
                        unflippedDeltas[i].AnimateFlip(callback);
                    }
                    else
                    {
                        unflippedDeltas[i].AnimateFlip(() =>
                        {});
                    }
                }
            }
        }

        private List<GameDeltaUI> GetUnflippedDeltas()
        {
            List<GameDeltaUI> result = firstPlayerGameField.GetUnflippedDeltas();
            result.AddRange(secondPlayerGameField.GetUnflippedDeltas());

            return result;
        }

        private void RotateDeltasToColor(commons.models.DeltaColor currentColor)
        {
            firstPlayerGameField.RotateDeltasToColor(currentColor);
            secondPlayerGameField.RotateDeltasToColor(currentColor);
        }

        /// <summary>
        /// The same id list goes to both fields, each flipping only the ids it owns, and only the
        /// second field carries the callback. When the second field owns none of the ids, it calls
        /// back at once, even while first-field cards are still turning.
        /// </summary>
        public void FlipDeltas(List<int> deltas, Action callback)
        {
            Kilogger.Debug("GAME UI :: FLIPPING DETLAS");
            firstPlayerGameField.FlipDeltas(deltas, null);
            secondPlayerGameField.FlipDeltas(deltas, callback);
        }

        public void FlipDelta(int playerId, int deltaId, Action callback)
        {
            Kilogger.Debug("GAME UI :: FLIPPING DETLA");
            this[playerId].GetDelta(deltaId).AnimateFlip(callback);
        }

        public void Hide2StacksOpponent(Action callback)
        {
            secondPlayerGameField.Hide2Stacks(callback);
        }

        public void ShowOpponentStacks()
        {
            secondPlayerGameField.ShowStacks();
        }

        /// <summary>
        /// A null id means there is no card to check, so the result is false. An unknown player id
        /// or card id throws instead.
        /// </summary>
        public bool DeltaHasBonus(int? deltaId, int playerId)
        {
            if(!deltaId.HasValue)
            {
                return false;
            }

            GameFieldUI target = this[playerId];
            GameDeltaUI deltaUI = target.GetDelta(deltaId.Value);

            return deltaUI.HasBonus();
        }

        public void PlayerStartAttack(int playerId)
        {
            this[playerId].PlayerStartAttack();
        }

        public void PlayerEndAttack(int playerId)
        {
            this[playerId].PlayerEndAttack();
        }

        /// <summary>
        /// The callback fires when the half-second fade-in ends, not at the end of the two-second
        /// sequence. The caller therefore proceeds while the image is still visible, and the image
        /// fades out a second later.
        /// </summary>
        public void ShowAttackPanel(Action callback)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(yourTurnImage.DOFade(1, .5f));
            sequence.AppendCallback(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            sequence.AppendInterval(1f);
            sequence.Append(yourTurnImage.DOFade(0, .5f));
            sequence.Play();
        }

        /// <summary>
        /// Only attacker cards with at least one target become interactive. Once any of them
        /// reports a choice, localCallback stops interaction on every card listed in the options,
        /// including cards that were never started. It then forwards the attacker and target ids.
        /// </summary>
        public void InteractableAttackPhase(int playerId, rules.RulesEngine.AttackOptions attackOptions, Action<int, int> callback)
        {
            GameFieldUI attacker = this[playerId];

            Action<int, int> localCallback = (int deltaAttackId, int deltaTargetId) =>
            {
                foreach(var attackerDelta in attackOptions.targetsForAttacker)
                {
                    attacker.StopAttackInteractions(attackerDelta.Key);
                }

                callback?.Invoke(deltaAttackId, deltaTargetId);
            };
            
            foreach(var attackDelta in attackOptions.targetsForAttacker)
            {
                if(attackDelta.Value.Count > 0)
                {
                    attacker.StartAttackInteraction(attackDelta.Key, attackDelta.Value, localCallback);
                }
            }
        }

        /// <summary>
        /// Each field is given its own player's colours, whichever player is current. The popup
        /// hides and the callback runs only when the first field's left stack finishes.
        /// </summary>
        public void ColorResolution(rules.GameData game, Action callback)
        {
            gamePopup.Prepare(new VSS.defaults.PopupViewData() { popupType = VSS.defaults.PopupType.alert, message = "Choix de la couleur de la partie..." });
            gamePopup.Show();
            // For each player, each stack's colour is read from the front of the card the game
            // data holds for that stack. IsFirstPlayer then decides which set goes to which field.
            Dictionary<rules.DeltaStack, DeltaColor> currentPlayer = new Dictionary<rules.DeltaStack, DeltaColor>();
            Dictionary<rules.DeltaStack, DeltaColor> otherPlayer = new Dictionary<rules.DeltaStack, DeltaColor>();

            currentPlayer.Add(rules.DeltaStack.LeftStack, game[game.currentPlayerId][rules.DeltaStack.LeftStack].delta.Front.Color);
            currentPlayer.Add(rules.DeltaStack.MiddleStack, game[game.currentPlayerId][rules.DeltaStack.MiddleStack].delta.Front.Color);
            currentPlayer.Add(rules.DeltaStack.RightStack, game[game.currentPlayerId][rules.DeltaStack.RightStack].delta.Front.Color);

            otherPlayer.Add(rules.DeltaStack.LeftStack, game.OtherPlayer(game.currentPlayerId)[rules.DeltaStack.LeftStack].delta.Front.Color);
            otherPlayer.Add(rules.DeltaStack.MiddleStack, game.OtherPlayer(game.currentPlayerId)[rules.DeltaStack.MiddleStack].delta.Front.Color);
            otherPlayer.Add(rules.DeltaStack.RightStack, game.OtherPlayer(game.currentPlayerId)[rules.DeltaStack.RightStack].delta.Front.Color);

            firstPlayerGameField.ColorResolution(IsFirstPlayer(game.currentPlayerId) ? currentPlayer : otherPlayer, () => 
            {
                gamePopup.Hide();
                callback?.Invoke(); 
            });

            secondPlayerGameField.ColorResolution(IsFirstPlayer(game.currentPlayerId) ? otherPlayer : currentPlayer, null);
        }

        /// <summary>
        /// The defender field is always the attacker's opposite, so the defender card id must
        /// belong to the other player or GetDelta throws. Only the attack movement is animated
        /// here.
        /// </summary>
        public void ResolveAttack (rules.RulesEngine.AttackData attackData, int attackerId, Action callback)
        {
            GameFieldUI attacker = this[attackerId];
            GameFieldUI defender = OtherPlayer(attackerId);

            GameDeltaUI attackerDeltaUI = attacker.GetDelta(attackData.deltaAttackerId);
            GameDeltaUI defenderDeltaUI = defender.GetDelta(attackData.deltaDefenderId);

            attacker.AttackAnimation(attackerDeltaUI, defenderDeltaUI, ()=> 
            {
                if(callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The stack's count drops before anything else. The next card is brought up only if it is
        /// still inactive. It moves to the first sibling slot, so it draws beneath the other cards,
        /// and is shown and flipped before the dying card's Die starts.
        /// </summary>
        public void DieDelta(int playerId, int delta, int? nextDelta, Action callback)
        {
            GameFieldUI target = this[playerId];
            GameDeltaUI deltaUI = target.GetDelta(delta);

            deltaUI.Stack.UpdateCardCount(deltaUI.Stack.CardCount - 1);

            if(nextDelta.HasValue)
            {
                GameDeltaUI nextDeltaUI = target.GetDelta(nextDelta.Value);
                if(!nextDeltaUI.gameObject.activeInHierarchy)
                {
                    nextDeltaUI.transform.SetAsFirstSibling();
                    nextDeltaUI.gameObject.SetActive(true);
                    nextDeltaUI.Flip();
                }
            }

            deltaUI.Die(target.Graveyard, callback);
        }

        /// <summary>
        /// The second field is flushed from the first field's callback. Because
        /// GameFieldUI.FlushBonuses calls back right away, both fields flush and the callback runs
        /// within this call.
        /// </summary>
        public void FlushBonuses(Action callback)
        {
            firstPlayerGameField.FlushBonuses(
                () =>
                {
                    secondPlayerGameField.FlushBonuses(callback);
                }
            );
        }

        public void AnimateBonus(rules.RulesEngine.BonusResolutionData bonus, Action callback)
        {
            GameFieldUI target = this[bonus.bonusHolderPlayerId];
            GameDeltaUI deltaUI = target.GetDelta(bonus.bonusHolderDeltaId);

            // Moving the bonus holder to the last sibling draws it above the other cards while its
            // bonus animates.
            deltaUI.transform.SetAsLastSibling();
            deltaUI.AnimateBonus(callback);
        }

        /// <summary>
        /// Only the target stack's bonus display changes here, and the callback follows after a
        /// fixed one-second delay.
        /// </summary>
        public void ShowAttackAny(rules.RulesEngine.BonusResolutionData bonus, Action callback)
        {
            GameFieldUI holder = this[bonus.targetDelta.owner.playerId];
            holder.GetStack(bonus.targetDelta.deltaStack).EnableBonus(bonus.resolvedBonus.bonus);

            MonobehaviourTools.DelayInvoke(this, callback, 1f);
        }

        public void ShowAttackPlus(rules.RulesEngine.BonusResolutionData bonus, Action callback)
        {
            GameFieldUI holder = this[bonus.targetDelta.owner.playerId];
            holder.GetStack(bonus.targetDelta.deltaStack).EnableBonus(bonus.resolvedBonus.bonus);

            GameDeltaUI deltaUI = holder.GetDelta(bonus.targetDelta.delta.Id);
            // The bonus value is cast to int, which drops any fractional part, before the card
            // shows it.
            deltaUI.ShowPlusAttack((int)bonus.resolvedBonus.bonusValue, callback);
        }

        public void ShowAttackedByAny(rules.RulesEngine.BonusResolutionData bonus, Action callback)
        {
            GameFieldUI holder = this[bonus.targetDelta.owner.playerId];
            holder.GetStack(bonus.targetDelta.deltaStack).EnableBonus(bonus.resolvedBonus.bonus);

            MonobehaviourTools.DelayInvoke(this, callback, 1f);
        }

        /// <summary>
        /// Unlike DieDelta, this shows and flips the next card without checking whether it is
        /// already active. That happens before the bombed card's stack count drops.
        /// </summary>
        public void ShowBomb(rules.RulesEngine.BonusResolutionData bonus, Action callback)
        {
            GameFieldUI holder = this[bonus.targetDelta.owner.playerId];
            GameDeltaUI deltaUI = holder.GetDelta(bonus.targetDelta.delta.Id);

            if(bonus.nextTargetDeltaId.HasValue)
            {
                GameDeltaUI nextDeltaUI = holder.GetDelta(bonus.nextTargetDeltaId.Value);

                nextDeltaUI.transform.SetAsFirstSibling();
                nextDeltaUI.gameObject.SetActive(true);
                nextDeltaUI.Flip();
            }

            deltaUI.Stack.UpdateCardCount(deltaUI.Stack.CardCount - 1);

            deltaUI.Bomb(holder.Graveyard, callback);
        }

        public void ChooseFromGraveyard(int playerId, Action<int> onDeltaChosen)
        {
            GameFieldUI target = this[playerId];
            target.ChooseFromGraveyard(onDeltaChosen);
        }

        public void ReviveDelta(int playerId, int deltaId, rules.DeltaStack targetStack, DeltaColor currentColor, Action callback)
        {
            GameFieldUI target = this[playerId];
            target.ReviveDelta(deltaId, targetStack, currentColor, callback);
        }

        public void ShowTutoBattles(Action callback)
        {
            tutoGameUI.ShowBattles(callback);
        }

        public void ShowBattlesHints(Action callback)
        {
            tutoGameUI.ShowBattlesHints(callback);
        }

        /// <summary>
        /// The first field is checked first, so if both fields shared an id the first would win.
        /// Any other id throws.
        /// </summary>
        private GameFieldUI this[int playerId] {
            get
            {
                if(firstPlayerGameField.PlayerId == playerId)
                {
                    return firstPlayerGameField;
                }
                else if(secondPlayerGameField.PlayerId == playerId)
                {
                    return secondPlayerGameField;
                }
                else
                {
                    throw new System.Exception("GAME UI MANAGER :: THERE IS NO PLAYERID : " + playerId);
                }
            }
        }

        /// <summary>
        /// Has no id check, so any id that is not the first field's returns the first field.
        /// </summary>
        private GameFieldUI OtherPlayer(int playerId)
        {
            if(playerId == firstPlayerGameField.PlayerId)
            {
                return secondPlayerGameField;
            }
            else
            {
                return firstPlayerGameField;
            }
        }

        private bool IsFirstPlayer(int playerId)
        {
            return playerId == firstPlayerGameField.PlayerId;
        }
    }
}
