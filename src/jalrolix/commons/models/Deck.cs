/*
 * Stores a deck as three fixed stacks of four Delta slots and builds random decks from a
 * Collection. Slot 0 of each array is the top card. GenerateRandom draws twelve distinct entries
 * and deals them four per stack: left, then middle, then right. PlayerData.SetDeck reads Stacks to
 * build the piles used in play.
 */
using System;
using System.Collections.Generic;

namespace quarefen.jalrolix.commons.models
{

    [System.Serializable]
    public class Deck
    {
        public int id;
        public string name;

        /// <summary>
        /// Slot 0 is the top card, as the TopDelta properties read it; slots that are never filled
        /// stay null.
        /// </summary>
        public Delta[] leftStack = new Delta[4];
        public Delta[] middleStack = new Delta[4];
        public Delta[] rightStack = new Delta[4];

        /// <summary>
        /// Builds a new 12-entry list on every read, in the order left, middle, right, with null
        /// slots included; editing that list does not change the deck.
        /// </summary>
        public List<Delta> Deltas
        {
            get
            {
                List<Delta> res= new List<Delta>();
                res.AddRange(leftStack);
                res.AddRange(middleStack);
                res.AddRange(rightStack);
                return res;
            }
        }

        public static List<Deck> GenerateRandoms(Collection collection)
        {
            List<Deck> res= new List<Deck>();
            // Each deck draws separately, so the two decks can contain the same Delta even though
            // each deck's twelve are distinct.
            for (int i = 0; i < 2; i++)
            {
                res.Add(GenerateRandom(collection));
            }
            return res;
        }

        /// <summary>
        /// Shallow copy: the stack arrays are new, so replacing a slot in the copy leaves the
        /// original alone, but both decks share the same Delta objects.
        /// </summary>
        public Deck Copy()
        {
            Deck res = new Deck();
            res.id=id;
            res.leftStack = new Delta[4];
            res.middleStack = new Delta[4];
            res.rightStack = new Delta[4];
            res.name = name;
            Array.Copy(leftStack, res.leftStack, 4);
            Array.Copy(middleStack, res.middleStack, 4);
            Array.Copy(rightStack, res.rightStack, 4);
            return res;
        }

        public Delta LeftStackTopDelta
        {
            get
            {
                return leftStack[0];
            }
        }

        public Delta MiddleStackTopDelta
        {
            get
            {
                return middleStack[0];
            }
        }

        public Delta RightStackTopDelta
        {
            get
            {
                return rightStack[0];
            }
        }

        /// <summary>
        /// Returns the live arrays, not copies, so writing into Stacks[i][j] changes this deck.
        /// </summary>
        public Delta[][] Stacks
        {
            get
            {
                return new Delta[][] {
                    leftStack,
                    middleStack,
                    rightStack
                };
            }
        }

        public static Deck GenerateRandom(Collection collection)
        {
            // Needs a collection of at least twelve deltas; entries 0-3 go left, 4-7 middle and
            // 8-11 right, and id stays 0.
            var allDeltas = collection.GetRandomDeltas(12);
            return new Deck()
            {
                name = "Random Deck",
                leftStack = new Delta[]{
                    allDeltas[0],
                    allDeltas[1],
                    allDeltas[2],
                    allDeltas[3],
                },
                middleStack = new Delta[]{
                    allDeltas[4],
                    allDeltas[5],
                    allDeltas[6],
                    allDeltas[7],
                },
                rightStack = new Delta[]{
                    allDeltas[8],
                    allDeltas[9],
                    allDeltas[10],
                    allDeltas[11],
                },
            };
        }
    }
}
