/*
 * Turns the three color toggles and three rarity toggles into OnUpdateFilters events. Listeners
 * are added in Start; each change builds a new CollectionFilter that sets only the toggled field
 * to the toggle's state, and every other field keeps CollectionFilter's defaults. A subscriber
 * therefore receives one changed flag per event and must merge it with its own state. With no
 * subscriber, changes raise nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using quarefen.jalrolix.commons.models;

namespace quarefen.jalrolix.decks.ui
{
    public class FiltersPanel : MonoBehaviour
    {

        public event System.Action<CollectionFilter> OnUpdateFilters;

        [SerializeField]
        private Toggle blueToggle;
        [SerializeField]
        private Toggle redToggle;
        [SerializeField]
        private Toggle yellowToggle;
        
        [SerializeField]
        private Toggle commonToggle;
        [SerializeField]
        private Toggle rareToggle;
        [SerializeField]
        private Toggle legendaryToggle;

        private void Start()
        {
            blueToggle.onValueChanged.AddListener((isOn) => 
            {
                UpdateFilter(DeltaColor.Blue, isOn);
            });
            redToggle.onValueChanged.AddListener((isOn) =>
            {
                UpdateFilter(DeltaColor.Red, isOn);
            });
            yellowToggle.onValueChanged.AddListener((isOn) =>
            {
                UpdateFilter(DeltaColor.Yellow, isOn);
            });


            commonToggle.onValueChanged.AddListener((isOn) => 
            {
                UpdateFilter(Rarity.Common, isOn);
            });
            rareToggle.onValueChanged.AddListener((isOn) =>
            {
                UpdateFilter(Rarity.Rare, isOn);
            });
            legendaryToggle.onValueChanged.AddListener((isOn) =>
            {
                UpdateFilter(Rarity.Legendary, isOn);
            });
        }

        /// <summary>
        /// Maps a color to its filter field. Colors other than Blue, Red and Yellow raise no event.
        /// </summary>
        private void UpdateFilter(DeltaColor color, bool isOn)
        {
            switch (color)
            {
                case DeltaColor.Blue:
                    if (OnUpdateFilters != null)
                        OnUpdateFilters(new CollectionFilter() { blue = isOn });
                    break;
                case DeltaColor.Red:
                    if (OnUpdateFilters != null)
                        OnUpdateFilters(new CollectionFilter() { red = isOn });
                    break;
                case DeltaColor.Yellow:
                    if (OnUpdateFilters != null)
                        OnUpdateFilters(new CollectionFilter() { yellow = isOn });
                    break;
            }

        }

        /// <summary>
        /// Same as the color overload, but for rarity: Common, Rare and Legendary each set their
        /// own field, and any other rarity raises nothing.
        /// </summary>
        private void UpdateFilter(Rarity rarity, bool isOn)
        {
            switch (rarity)
            {
                case Rarity.Common:
                    if (OnUpdateFilters != null)
                        OnUpdateFilters(new CollectionFilter() { common = isOn });
                    break;
                case Rarity.Rare:
                    if (OnUpdateFilters != null)
                        OnUpdateFilters(new CollectionFilter() { rare = isOn });
                    break;
                case Rarity.Legendary:
                    if (OnUpdateFilters != null)
                        OnUpdateFilters(new CollectionFilter() { legendary = isOn });
                    break;
            }
        }
    }
}
