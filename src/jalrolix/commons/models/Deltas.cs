/*
 * Models a Delta as one front (name, sprite, rarity, color, three attack values) paired with one
 * back (bonus sprites, bonus, bonus value, color). Deltas is the ScriptableObject catalog of every
 * front and back, plus rarity and color artwork. A Delta is built either from front and back ids
 * through the catalog indexer, or at random by GenerateRandom. DeltaImporter reads front rows from
 * a comma-separated file with FileHelpers but does not turn them into DeltaFront objects.
 */
using System;
using System.Collections.Generic;
using FileHelpers;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.commons.models
{
    [Serializable]
    public class Delta
    {
        [SerializeField]
        int id;
        [SerializeField]
        DeltaFront front;
        [SerializeField]
        DeltaBack back;

        public bool isFreeDelta;




        /// <summary>
        /// Leaves front and back null, id 0 and isFreeDelta false. GenerateRandom starts from this
        /// and fills the fields directly.
        /// </summary>
        public Delta(){}

        public Delta(DeltaBack back, DeltaFront front, bool isFreeDelta) : this()
        {
            this.front = front;
            this.back = back;
            this.isFreeDelta = isFreeDelta;
        }

        /// <summary>
        /// This overload runs the three-argument constructor first and then sets id. Without it, id
        /// stays 0.
        /// </summary>
        public Delta(int id, DeltaBack back, DeltaFront front, bool isFreeDelta) : this(back, front, isFreeDelta)
        {
            this.id = id;
        }

        public int Id => id;
        public DeltaFront Front => front;

        public DeltaBack Back => back;

        /// <summary>
        /// Int Random.Range excludes its maximum, so with 4 fronts the index is 0 to 3. Front and
        /// back are chosen independently. Both lists must be non-empty, because Range(0, 0) returns
        /// 0 and indexing an empty list throws.
        /// </summary>
        public static Delta GenerateRandom(int id, Deltas availableDeltas)
        {
            Delta d = new Delta();
            d.id = id;
            d.front = availableDeltas.fronts[UnityEngine.Random.Range(0, availableDeltas.fronts.Count)];
            d.back = availableDeltas.backs[UnityEngine.Random.Range(0, availableDeltas.backs.Count)];
            d.isFreeDelta = false;
            return d;
        }
    }

    /// <summary>
    /// Read-only view over inspector-set fields. Nothing in this file assigns them, so their values
    /// come from serialized asset data.
    /// </summary>
    [Serializable]
    public class DeltaFront
    {
        public string Name => name;
        public int Id => id;
        public Sprite Sprite => sprite;
        public Rarity Rarity => rarity;
        public DeltaColor Color => color;
        public int YellowAttack => yellowAttack;
        public int BlueAttack => blueAttack;
        public int RedAttack => redAttack;

        [SerializeField]
        string name;
        [SerializeField]
        int id;
        [SerializeField]
        Sprite sprite;
        [SerializeField]
        Rarity rarity;
        [SerializeField]
        DeltaColor color;
        [SerializeField]
        int yellowAttack;
        [SerializeField]
        int blueAttack;
        [SerializeField]
        int redAttack;
    }

    /// <summary>
    /// Any of the three bonus sprites may be left empty; DeltaBackUI hides the matching image in
    /// that case.
    /// </summary>
    [Serializable]
    public class DeltaBack
    {
        public string Name => name;
        public int Id => id;
        public Sprite BonusShadow => bonusShadow;
        public Sprite BonusHalo => bonusHalo;
        public Sprite BonusInline => bonusInline;
        public Bonus Bonus => bonus;
        public BonusValue BonusValue => bonusValue;
        public DeltaColor Color => color;

        [SerializeField]
        string name;
        [SerializeField]
        int id;
        [SerializeField]
        Sprite bonusShadow;
        [SerializeField]
        Sprite bonusHalo;
        [SerializeField]
        Sprite bonusInline;
        [SerializeField]
        Bonus bonus;
        [SerializeField]
        BonusValue bonusValue;
        [SerializeField]
        DeltaColor color;
    }

    [CreateAssetMenu(menuName = "Huby/Gameplay/Deltas")]
    public class Deltas : ScriptableObject
    {
        /// <summary>
        /// Background art keyed by the pair of rarity and color.
        /// </summary>
        [Serializable]
        public class RarityData
        {
            public Rarity rarity;
            public DeltaColor color;
            public Sprite background;
        }

        /// <summary>
        /// Per-color art plus two tints: mainColor for neons, halos and glow, and secondaryColor
        /// for neon halos.
        /// </summary>
        [Serializable]
        public class ColorData
        {
            public DeltaColor color;
            public Sprite colorBackground;
            public Sprite shadow;
            public Color mainColor;
            public Color secondaryColor;
        }


        public List<DeltaFront> fronts;
        public List<DeltaBack> backs;
        public List<RarityData> rarityBackgrounds;
        public List<ColorData> colorBackgrounds;

        /// <summary>
        /// Returns the first entry matching both rarity and color, or null when no entry matches.
        /// </summary>
        public RarityData this[Rarity rarity, DeltaColor color]
        {
            get
            {
                return rarityBackgrounds.Find((RarityData b) => { return b.rarity == rarity && b.color == color; });
            }
        }

        public ColorData this[DeltaColor color]
        {
            get
            {
                return colorBackgrounds.Find((ColorData b) => { return b.color == color; });
            }
        }

        /// <summary>
        /// Builds a new Delta on each access, with id 0. An unknown front or back id yields a Delta
        /// holding null on that side.
        /// </summary>
        public Delta this[int front, int back, bool free]
        {
            get
            {
                return new Delta(backs.Find((DeltaBack b) => { return b.Id == back; }),
                                 fronts.Find((DeltaFront f) => { return f.Id == front; }), free);
            }
        }
    }

    public static class DeltaImporter
    {
        /// <summary>
        /// FileHelpers maps the comma-separated columns to these fields in declaration order.
        /// IgnoreFirst skips the header row.
        /// </summary>
        [DelimitedRecord(",")]
        [IgnoreFirst()]
        public class FrontImport
        {
            public int id;
            public string name;
            public DeltaColor color;
            public Rarity rarity;
            public string image;
            public int blueAttack;
            public int yellowAttack;
            public int redAttack;
        }

        public static FrontImport[] ImportFronts(string filePath)
        {
            // Reads the whole file as UTF-8 into an array, logging each record before returning
            // it.
            var engine = new FileHelperEngine<FrontImport>(System.Text.Encoding.UTF8);
            FrontImport[] res = engine.ReadFile(filePath);
            foreach(FrontImport f in res)
            {
                Debug.Log(f);
            }
            return res;
        }
    }
}
