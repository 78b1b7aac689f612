/*
 * Draws one player's side of the board: three card stacks, a graveyard, the avatar banner, a turn
 * indicator, and one card view for each card in the player's deck. Init builds every card view up
 * front and keys it by card id in the deltas dictionary, then shows and flips only the top card of
 * each stack. Later calls look cards up by id there, and most of them throw when an id is absent.
 * The other methods pass a game event on to all three stacks or to the cards. Those taking an
 * Action hand it to a single card or stack animation, so the caller is told once. Init must run
 * first, because every other method reads the dictionary or PlayerId it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class GameFieldUI : MonoBehaviour
    {
        /// <summary>
        /// Set by Init from the player's settings. GameUIManager compares it against a player id to
        /// pick which field that id belongs to.
        /// </summary>
        public int PlayerId { get; private set; }

        [SerializeField] private GraveyardUI graveyard;

        [SerializeField] private StackUI leftStack;
        [SerializeField] private StackUI middleStack;
        [SerializeField] private StackUI rightStack;

        [SerializeField] private Transform deltasParent;
        [SerializeField] private GameDeltaUI gameDeltaTemplate;

        [Header("Avatar display")]
        [SerializeField] private Image blason;
        [SerializeField] private Image avatar;
        [SerializeField] private Image nameBackground;
        [SerializeField] private TextMeshProUGUI nameText;

        [Header("Turn Indicator")]
        [SerializeField] private Image turnIndicator;
        [SerializeField] private Sprite turnIndicatorOn;
        [SerializeField] private Sprite turnIndicatorOff;

        /// <summary>
        /// Holds the card view for every card in the three stacks, including cards not yet shown.
        /// It is null until Init runs and is filled only there.
        /// </summary>
        private Dictionary<int, GameDeltaUI> deltas;

        public GraveyardUI Graveyard => graveyard;

        /// <summary>
        /// With a clan, the clan crest fills the blason image, and the avatar is set only when that
        /// crest exists. The name and banner appear only when the name is non-empty and the clan
        /// has a banner. Without a clan, the player's avatar takes the blason slot and the separate
        /// avatar and name background are hidden. With neither a clan nor an avatar, the images
        /// stay as they are.
        /// </summary>
        public void Init(PlayerSettings player)
        {
            if(player.clan != null)
            {
                if(player.clan.blason != null)
                {
                    blason.sprite = player.clan.blason;
                    if(player.playerAvatar != null)
                    {
                        avatar.sprite = player.playerAvatar;
                    }
                }

                if(player.playerName != null && player.playerName != string.Empty && player.clan.underBlasonBanner != null)
                {
                    nameBackground.sprite = player.clan.underBlasonBanner;
                    nameText.text = player.playerName;
                }
            }
            else
            {
                if(player.playerAvatar != null)
                {
                    blason.sprite = player.playerAvatar;
                    avatar.gameObject.SetActive(false);
                    nameBackground.gameObject.SetActive(false);
                }
            }
            PlayerId = player.id;

            // Dictionary.Add throws on a repeated card id, so ids must be unique across all three
            // stacks.
            deltas = new Dictionary<int, GameDeltaUI>();

            foreach (var delta in player.deck.leftStack)
            {
                deltas.Add(delta.Id, CreateGameDelta(delta, leftStack));
            }
            leftStack.UpdateCardCount(4);

            foreach (var delta in player.deck.middleStack)
            {
                deltas.Add(delta.Id, CreateGameDelta(delta, middleStack));
            }
            middleStack.UpdateCardCount(4);

            foreach (var delta in player.deck.rightStack)
            {
                deltas.Add(delta.Id, CreateGameDelta(delta, rightStack));
            }
            rightStack.UpdateCardCount(4);

            ActivateMasks();

            // These three top cards are the only views activated here. Every other card stays
            // inactive until something such as GameUIManager.DieDelta or ShowBomb brings it up.
            List<int> currentDeltas = new List<int>()
            {
                player.deck.LeftStackTopDelta.Id,
                player.deck.MiddleStackTopDelta.Id,
                player.deck.RightStackTopDelta.Id
            };

            ShowDeltas(currentDeltas);
            FlipDeltas(currentDeltas);
        }

        /// <summary>
        /// Parenting with worldPositionStays false keeps the template's local values. The next
        /// three lines then place the card over its stack in world space and copy the stack's local
        /// scale. The card is left inactive so that Init decides which ones appear.
        /// </summary>
        private GameDeltaUI CreateGameDelta(commons.models.Delta delta, StackUI stack)
        {
            GameDeltaUI gameDelta = UnityEngine.Object.Instantiate(gameDeltaTemplate);
            gameDelta.transform.SetParent(deltasParent, false);
            gameDelta.transform.position = stack.transform.position;
            gameDelta.transform.rotation = stack.transform.rotation;
            gameDelta.transform.localScale = stack.transform.localScale;
            gameDelta.Init(delta, stack);
            gameDelta.gameObject.SetActive(false);
            return gameDelta;
        }

        public void Hide2Stacks(Action callback)
        {
            StartCoroutine(Hide2StacksCoroutine(callback));
        }

        /// <summary>
        /// Waits half a second of real time, ignoring Time.timeScale. It then walks the cards and,
        /// for the first two that are active, hides the card, puts its stack into the turn-start
        /// state and removes its mask, pausing one second after each. The callback runs after the
        /// second card's pause, about 2.5 seconds in. If fewer than two cards are active, it never
        /// runs. Which stacks get hidden follows the dictionary's enumeration order.
        /// </summary>
        public IEnumerator Hide2StacksCoroutine(Action callback)
        {
            int hiddenDeltas = 0;
            yield return new WaitForSecondsRealtime(.5f);
            foreach(GameDeltaUI delta in deltas.Values)
            {
                if(delta.isActiveAndEnabled == true && hiddenDeltas < 2)
                {
                    delta.HideDelta(null);
                    delta.Stack.PlayerStartTurn();
                    delta.Stack.HideMask();
                    hiddenDeltas++;

                    yield return new WaitForSecondsRealtime(1);
                    if(hiddenDeltas == 2 && callback != null)
                    {
                        callback();
                    }
                }
            }
        }

        /// <summary>
        /// Applies to every active card, not only the two that Hide2Stacks hid: the card is shown,
        /// its stack returns to the end-of-turn state and the mask comes back.
        /// </summary>
        public void ShowStacks()
        {  
            foreach(GameDeltaUI delta in deltas.Values)
            {
                if(delta.isActiveAndEnabled == true)
                {
                    delta.ShowDelta(null);
                    delta.Stack.PlayerEndTurn();
                    delta.Stack.ShowMask();
                }
            }
        }

        public void ChangeColor(commons.models.DeltaColor currentColor)
        {
            leftStack.ChangeColor(currentColor);
            middleStack.ChangeColor(currentColor);
            rightStack.ChangeColor(currentColor);
        }

        public void PlayerStartTurn()
        {
            leftStack.PlayerStartTurn();
            middleStack.PlayerStartTurn();
            rightStack.PlayerStartTurn();
        }

        /// <summary>
        /// The real indicator switches to its on sprite and keeps it. A copy grows to three times
        /// its scale while fading to transparent over one second, then destroys itself, so the
        /// original is never animated.
        /// </summary>
        public void PlayerStartAttack()
        {
            turnIndicator.sprite = turnIndicatorOn;
            GameObject turnDuplicate = Instantiate(turnIndicator.gameObject, turnIndicator.transform.parent);
            turnDuplicate.transform.DOScale(3, 1);
            turnDuplicate.GetComponent<Image>().DOFade(0, 1).OnComplete(() =>
            {
                Destroy(turnDuplicate);
            });
        }

        public void PlayerEndAttack()
        {
            turnIndicator.sprite = turnIndicatorOff;
        }

        public void PlayerEndTurn()
        {
            leftStack.PlayerEndTurn();
            middleStack.PlayerEndTurn();
            rightStack.PlayerEndTurn();
        }

        /// <summary>
        /// Only the left stack receives the callback, so the caller hears back when that one stack
        /// finishes. The dictionary must hold all three stack keys, or its indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void ColorResolution(Dictionary<rules.DeltaStack, commons.models.DeltaColor> stackColors, Action callback)
        {
            leftStack.ColorResolution(stackColors[rules.DeltaStack.LeftStack], callback);
            middleStack.ColorResolution(stackColors[rules.DeltaStack.MiddleStack], null);
            rightStack.ColorResolution(stackColors[rules.DeltaStack.RightStack], null);
        }

        /// <summary>
        /// Any value other than the three stacks returns null, and callers such as ActivateMask
        /// would then throw a NullReferenceException.
        /// </summary>
        public StackUI GetStack(rules.DeltaStack stack)
        {
            switch(stack)
            {
                default:
                    return null;

                case rules.DeltaStack.LeftStack:
                    return leftStack;

                case rules.DeltaStack.MiddleStack:
                    return middleStack;

                case rules.DeltaStack.RightStack:
                    return rightStack;
            }
        }

        public void ActivateMasks()
        {
            leftStack.mask.SetActive(true);
            middleStack.mask.SetActive(true);
            rightStack.mask.SetActive(true);
        }

        public void DesactivateMasks()
        {
            leftStack.mask.SetActive(false);
            middleStack.mask.SetActive(false);
            rightStack.mask.SetActive(false);
        }

        public void ActivateMask(rules.DeltaStack stack)
        {
            GetStack(stack).mask.SetActive(true);
        }

        public void DesactivateMask(rules.DeltaStack stack)
        {
            GetStack(stack).mask.SetActive(false);
        }

        /// <summary>
        /// Ids this field does not own are skipped, so one list mixing both players' card ids can
        /// be passed to each field.
        /// </summary>
        public void ShowDeltas(List<int> deltas)
        {
            foreach(int deltaId in deltas)
            {
                if(!this.deltas.ContainsKey(deltaId))
                {
                    continue;
                }

                this.deltas[deltaId].gameObject.SetActive(true);
            }
        }

        public void FlipDeltas(List<int> deltas)
        {
            foreach(int deltaId in deltas)
            {
                if(!this.deltas.ContainsKey(deltaId))
                {
                    continue;
                }

                this.deltas[deltaId].Flip();
            }
        }

        /// <summary>
        /// Only the first id this field owns receives the callback, and the rest animate with null.
        /// Example: with ids [7, 12, 30] where the field owns only 12 and 30, card 12 gets the
        /// callback. When the field owns none of the ids, first stays true and the callback runs at
        /// once.
        /// </summary>
        public void FlipDeltas(List<int> deltas, Action callback)
        {
            bool first = true;

            foreach (int deltaId in deltas)
            {
                if (!this.deltas.ContainsKey(deltaId))
                {
                    continue;
                }

                if (first)
                {
                    first = false;
                    this.deltas[deltaId].AnimateFlip(callback);
                }
                else
                {
                    this.deltas[deltaId].AnimateFlip(null);
                }
            }

            if (first && callback != null)
            {
                callback();
            }
        }

        public GameDeltaUI GetDelta(int deltaId)
        {
            if (!deltas.ContainsKey(deltaId))
            {
                throw new System.Exception("GAME FIELD UI :: RULES AND FIELD ARE INCONSISTENT");
            }

            return deltas[deltaId];
        }

        public void StartAttackInteraction(int deltaId, HashSet<int> targets, Action<int, int> callback)
        {
            if (!deltas.ContainsKey(deltaId))
            {
                throw new System.Exception("GAME FIELD UI :: RULES AND FIELD ARE INCONSISTENT");
            }

            deltas[deltaId].StartAttackInteraction(targets, callback);
        }

        public void StopAttackInteractions(int deltaId)
        {
            if (!deltas.ContainsKey(deltaId))
            {
                throw new System.Exception("GAME FIELD UI :: RULES AND FIELD ARE INCONSISTENT");
            }

            deltas[deltaId].StopAttackInteraction();
        }

        public void RotateDeltasToColor(commons.models.DeltaColor currentColor)
        {
            foreach(var delta in deltas)
            {
                delta.Value.Rotate(currentColor);
            }
        }

        /// <summary>
        /// The attacker is moved last among its siblings so it draws above the other cards while it
        /// travels. It returns to its stack's position, not to where it started, so the 0.3 + 0.2 +
        /// 0.3 second sequence ends with the card back on its stack after 0.8 seconds.
        /// </summary>
        public void AttackAnimation(GameDeltaUI attacker, GameDeltaUI defender, Action callback)
        {
            attacker.transform.SetAsLastSibling();

            Sequence sequence = DOTween.Sequence();
            sequence.Append(attacker.transform.DOMove(defender.transform.position, .3f));
            sequence.Append(attacker.transform.DOShakePosition(.2f, 1f, 10, 90));
            sequence.Append(attacker.transform.DOMove(attacker.Stack.transform.position, .3f));
            sequence.AppendCallback(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            sequence.Play();
        }

        /// <summary>
        /// Collects the card views whose IsFlipped is true, hidden cards included.
        /// GameUIManager.FlipRemainingDeltas animates each one returned.
        /// </summary>
        public List<GameDeltaUI> GetUnflippedDeltas()
        {
            List<GameDeltaUI> unflippedDeltas = new List<GameDeltaUI>();
            foreach(var deltaUi in deltas)
            {
                if(deltaUi.Value.IsFlipped)
                {
                    unflippedDeltas.Add(deltaUi.Value);
                }
            }

            return unflippedDeltas;
        }

        /// <summary>
        /// Each card's own flush gets an empty callback and is not waited on. After the stacks'
        /// bonus displays are disabled, the caller's callback runs within this same call.
        /// </summary>
        public void FlushBonuses(Action callback)
        {
            foreach(var delta in deltas)
            {
                delta.Value.FlushBonuses(
                    () =>
                    {
                    }
                );
            }

            leftStack.DisableBonuses();
            middleStack.DisableBonuses();
            rightStack.DisableBonuses();

            if(callback != null)
            {
                callback();
            }
        }

        public void ChooseFromGraveyard(Action<int> onDeltaChosen)
        {
            graveyard.Open(onDeltaChosen);
        }

        /// <summary>
        /// The target stack shows the revive bonus and its count rises by one. The card then leaves
        /// the graveyard view, and its own Revive receives the stack, the card parent, the current
        /// colour and the callback. The direct dictionary index throws KeyNotFoundException for an
        /// unknown id rather than GetDelta's message.
        /// </summary>
        public void ReviveDelta(int deltaId, rules.DeltaStack targetStack, commons.models.DeltaColor currentColor, Action callback)
        {
            StackUI stack = GetStack(targetStack);
            stack.EnableBonus(commons.models.Bonus.Revive);
            stack.UpdateCardCount(stack.CardCount + 1);
            graveyard.RemoveDelta(deltas[deltaId]);
            deltas[deltaId].Revive(stack, deltasParent, currentColor, callback);
        }
    }
}
