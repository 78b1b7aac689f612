/*
 * Serializable game state for two players holding Delta cards. GameData holds both PlayerData
 * objects and finds them by playerId. SetDeck turns a Deck into three stacks of DeltaData for each
 * player, and the lookup helpers read the top of each stack. DeltaData wraps a Delta with its
 * stack, the bonuses applied to it and a used flag, and FlushBonuses clears the applied lists on
 * the current top cards. Lookups that find no player, or no matching top delta, throw an
 * Exception.
 */
using System;
using System.Collections.Generic;
using quarefen.jalrolix.commons.models;
using UnityEngine;

namespace quarefen.jalrolix.game.rules
{
    [System.Serializable]
    public class BonusData
    {
        public Bonus bonus;
        public BonusValue bonusValue;
        public DeltaColor bonusColor;
    }

    [System.Serializable]
    public class DeltaData

    {
        /// <summary>
        /// Excluded from serialization, which keeps the player to stacks to DeltaData to owner loop
        /// out of it; a deserialized DeltaData has no owner until one is set again.
        /// </summary>
        [NonSerialized]
        public PlayerData owner;

        public DeltaStack deltaStack;
        public Delta delta;
        /// <summary>
        /// Receives bonuses applied to this card; FlushBonuses empties it while the card is on top
        /// of its stack.
        /// </summary>
        public List<BonusData> applyedBonuses = new List<BonusData>();
        public bool bonusUsed;
    }

    [System.Serializable]
    public class PlayerData
    {
        public int playerId;
        /// <summary>
        /// Three stacks in fixed order, 0 left, 1 middle, 2 right, as SetDeck adds them and the
        /// stack properties read them; the field is null until SetDeck runs.
        /// </summary>
        public List<Stack<DeltaData>> stacks;
        public List<DeltaData> graveyard;
        /// <summary>
        /// True when two or all three stacks are empty; for example, empty left and right stacks
        /// with cards still in the middle count 2 and return true.
        /// </summary>
        public bool HasTwoStacksEmpty
        {
            get
            {
                int res = 0;
                if (LeftStack.Count == 0) res++;
                if (MiddleStack.Count == 0) res++;
                if (RightStack.Count == 0) res++;
                return res >= 2;
            }
        }

        /// <summary>
        /// Returns a stack's top DeltaData, or null when the stack is empty. The enum is cast
        /// straight to a list index, so DeltaStack values must follow the same left, middle, right
        /// order.
        /// </summary>
        public DeltaData this[DeltaStack stack]
        {
            get
            {
                if (stacks[(int)stack].Count > 0)
                {
                    return stacks[(int)stack].Peek();
                }
                else
                {
                    return null;
                }
            }
        }

        public Stack<DeltaData> LeftStack
        {
            get
            {
                return stacks[0];
            }
        }

        public Stack<DeltaData> MiddleStack
        {
            get
            {
                return stacks[1];
            }
        }

        public Stack<DeltaData> RightStack
        {
            get
            {
                return stacks[2];
            }
        }

        /// <summary>
        /// Clears only the top card of each stack; DeltaData lower in a stack keep their applied
        /// bonuses.
        /// </summary>
        public void FlushBonuses()
        {
            if (this[DeltaStack.LeftStack] != null)
            {
                this[DeltaStack.LeftStack].applyedBonuses.Clear();
            }

            if (this[DeltaStack.MiddleStack] != null)
            {
                this[DeltaStack.MiddleStack].applyedBonuses.Clear();
            }

            if (this[DeltaStack.RightStack] != null)
            {
                this[DeltaStack.RightStack].applyedBonuses.Clear();
            }
        }

        /// <summary>
        /// Replaces any previous stacks with three new ones. Slots are pushed from index 3 down to
        /// 0, so deck slot 0 ends on top and Peek matches Deck's TopDelta properties; every
        /// DeltaData points back to this player.
        /// </summary>
        public void SetDeck(Deck deck)
        {
            stacks = new List<Stack<DeltaData>>();
            var leftStack = new Stack<DeltaData>();
            leftStack.Push(new DeltaData()
            {
                delta = deck.Stacks[0][3],
                deltaStack = DeltaStack.LeftStack,
                owner = this
            });
            leftStack.Push(new DeltaData()
            {
                delta = deck.Stacks[0][2],
                deltaStack = DeltaStack.LeftStack,
                owner = this
            });
            leftStack.Push(new DeltaData()
            {
                delta = deck.Stacks[0][1],
                deltaStack = DeltaStack.LeftStack,
                owner = this
            });
            leftStack.Push(new DeltaData()
            {
                delta = deck.Stacks[0][0],
                deltaStack = DeltaStack.LeftStack,
                owner = this
            });

            var middleStack = new Stack<DeltaData>();
            middleStack.Push(new DeltaData()
            {
                delta = deck.Stacks[1][3],
                deltaStack = DeltaStack.MiddleStack,
                owner = this
            });
            middleStack.Push(new DeltaData()
            {
                delta = deck.Stacks[1][2],
                deltaStack = DeltaStack.MiddleStack,
                owner = this
            });
            middleStack.Push(new DeltaData()
            {
                delta = deck.Stacks[1][1],
                deltaStack = DeltaStack.MiddleStack,
                owner = this
            });
            middleStack.Push(new DeltaData()
            {
                delta = deck.Stacks[1][0],
                deltaStack = DeltaStack.MiddleStack,
                owner = this
            });

            var rightStack = new Stack<DeltaData>();
            rightStack.Push(new DeltaData()
            {
                delta = deck.Stacks[2][3],
                deltaStack = DeltaStack.RightStack,
                owner = this
            });
            rightStack.Push(new DeltaData()
            {
                delta = deck.Stacks[2][2],
                deltaStack = DeltaStack.RightStack,
                owner = this
            });
            rightStack.Push(new DeltaData()
            {
                delta = deck.Stacks[2][1],
                deltaStack = DeltaStack.RightStack,
                owner = this
            });
            rightStack.Push(new DeltaData()
            {
                delta = deck.Stacks[2][0],
                deltaStack = DeltaStack.RightStack,
                owner = this
            });

            // Added in left, middle, right order, which the index-based properties and the indexer
            // rely on.
            stacks.Add(leftStack);
            stacks.Add(middleStack);
            stacks.Add(rightStack);
        }

        /// <summary>
        /// Checks left, then middle, then right and returns the first top card with this id; a
        /// delta lower in a stack is not found and raises the exception.
        /// </summary>
        public DeltaStack GetStackOfTopDelta(int deltaId)
        {
            if (LeftStack.Count > 0 && LeftStack.Peek().delta.Id == deltaId)
            {
                return DeltaStack.LeftStack;
            }
            else if (MiddleStack.Count > 0 && MiddleStack.Peek().delta.Id == deltaId)
            {
                return DeltaStack.MiddleStack;
            }
            else if (RightStack.Count > 0 && RightStack.Peek().delta.Id == deltaId)
            {
                return DeltaStack.RightStack;
            }
            else
            {
                throw new Exception("PLAYER DATA ::  COULD NOT FIND DELTA ID " + deltaId + " ON TOP OF A STACK");
            }
        }
    }

    [System.Serializable]
    public class GameData
    {
        public GameState currentState;

        public int currentPlayerId;
        public int nextAttackingPlayer;
        public DeltaColor currentColor;
        public PlayerData firstPlayer;
        public PlayerData secondPlayer;

        /// <summary>
        /// firstPlayer is checked first, so if both players share an id the first one wins; an
        /// unknown id throws.
        /// </summary>
        public PlayerData this[int playerId]
        {
            get
            {
                if (firstPlayer.playerId == playerId)
                {
                    return firstPlayer;
                }
                else if (secondPlayer.playerId == playerId)
                {
                    return secondPlayer;
                }
                else
                {
                    throw new Exception("GAME :: CANNOT FIND PLAYER " + playerId);
                }
            }
        }

        /// <summary>
        /// Goes through the indexer, so an unknown id throws; the result is chosen by comparing
        /// references.
        /// </summary>
        public PlayerData OtherPlayer(int playerId)
        {
            return this[playerId] == firstPlayer ? secondPlayer : firstPlayer;
        }

        /// <summary>
        /// Counts the front colors of the six top cards: tops blue, blue, red for one player and
        /// yellow, red, blue for the other give Blue 3, Red 2, Yellow 1. All six stacks must be
        /// non-empty, because an empty stack yields null, and each color must be one of the three
        /// seeded keys.
        /// </summary>
        public Dictionary<DeltaColor, int> GetTopCardsColors()
        {
            Dictionary<DeltaColor, int> res = new Dictionary<DeltaColor, int>()
            {
                {DeltaColor.Blue,0 },
                {DeltaColor.Red,0 },
                {DeltaColor.Yellow,0 }
            };

            res[firstPlayer[DeltaStack.LeftStack].delta.Front.Color]++;
            res[firstPlayer[DeltaStack.MiddleStack].delta.Front.Color]++;
            res[firstPlayer[DeltaStack.RightStack].delta.Front.Color]++;
            
            res[secondPlayer[DeltaStack.LeftStack].delta.Front.Color]++;
            res[secondPlayer[DeltaStack.MiddleStack].delta.Front.Color]++;
            res[secondPlayer[DeltaStack.RightStack].delta.Front.Color]++;

            return res;
        }

        public void FlushBonuses()
        {
            firstPlayer.FlushBonuses();
            secondPlayer.FlushBonuses();
        }

        /// <summary>
        /// Collects the top card ids in the order first player left, middle, right, then second
        /// player, skipping empty stacks, so the list holds 0 to 6 entries.
        /// </summary>
        public List<int> GetTopDeltaIds()
        {
            List<int> res = new List<int>();
            if (firstPlayer[DeltaStack.LeftStack] != null)
            {
                res.Add(firstPlayer[DeltaStack.LeftStack].delta.Id);
            }

            if (firstPlayer[DeltaStack.MiddleStack] != null)
            {
                res.Add(firstPlayer[DeltaStack.MiddleStack].delta.Id);
            }

            if (firstPlayer[DeltaStack.RightStack] != null)
            {
                res.Add(firstPlayer[DeltaStack.RightStack].delta.Id);
            }

            if (secondPlayer[DeltaStack.LeftStack] != null)
            {
                res.Add(secondPlayer[DeltaStack.LeftStack].delta.Id);
            }

            if (secondPlayer[DeltaStack.MiddleStack] != null)
            {
                res.Add(secondPlayer[DeltaStack.MiddleStack].delta.Id);
            }

            if (secondPlayer[DeltaStack.RightStack] != null)
            {
                res.Add(secondPlayer[DeltaStack.RightStack].delta.Id);
            }

            return res;
        }
    }
}
