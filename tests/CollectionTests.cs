/*
 * Drives the card collection screen of a booted menu through its filters. The colour and rarity
 * toggles narrow the eighteen shown fronts, and a bonus chosen in a side panel narrows them
 * further. Turning the colour toggle off again widens the list while the other filters still
 * apply. The test then zooms one shown card and hides it, switches tabs, presses Escape and checks
 * where the slide panel ends. It finishes by requiring that no exception was logged.
 */
using System.Linq;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.main.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CollectionTests : MenuTest
    {
        [Fact]
        public void The_collection_is_filtered_by_colour_rarity_and_bonus_and_a_card_is_zoomed()
        {
            BootMenu();
            CollectionPanel panel = deltas.Get<CollectionPanel>("collectionPanel");
            FiltersPanel filters = panel.Get<FiltersPanel>("filtersPanel");
            BonusPanel bonus = panel.Get<BonusPanel>("bonusPanel");
            // Re-reads the displayed cards on each call, so each assert sees the list after the
            // preceding click.
            int[] Fronts() => Shown(panel).Select(d => d.Front.Id).ToArray();
            Assert.Equal(Enumerable.Range(1, 18), Fronts());

            filters.Get<Toggle>("blueToggle").Click();
            Assert.Equal(new[] { 2, 3, 5, 6, 8, 9, 11, 12, 14, 15, 17, 18 }, Fronts());
            filters.Get<Toggle>("commonToggle").Click();
            // Rarity combines with colour: of the twelve blue fronts only 8 and 12 remain.
            Assert.Equal(new[] { 8, 12 }, Fronts());
            panel.Get<Button>("bonusButton").Click();
            Assert.True(bonus.gameObject.activeSelf);
            bonus.Get<Toggle>("atqSupportToggle").Click();
            bonus.Get<Button>("closeButton").Click();
            Assert.False(bonus.gameObject.activeSelf);
            // The bonus choice applies once the panel is closed; colour, rarity and bonus together
            // leave only front 12.
            Assert.Equal(new[] { 12 }, Fronts());
            filters.Get<Toggle>("blueToggle").Click();
            // A second click turns the colour filter off while rarity and bonus still apply, which
            // gives four fronts.
            Assert.Equal(new[] { 4, 10, 12, 16 }, Fronts());

            DeltaZoomPanel zoom = deltas.Get<DeltaZoomPanel>("deltaZoom");
            // Index 1 of the shown rows is front 10 in the list 4, 10, 12, 16, as the zoom assert
            // checks after half a simulated second.
            Tap(panel.Get<Transform>("deltaParent").GetComponentsInChildren<DeltaUI>()[1]);
            FrameLoop.RunFor(0.5f);
            Assert.Equal(10, zoom.Get<DeltaUI>("zoomedDelta").Delta.Front.Id);
            Assert.Equal(1f, zoom.Get<CanvasGroup>("group").alpha);
            zoom.Get<Button>("hideButton").Click();
            FrameLoop.RunFor(0.5f);
            Assert.Equal(0f, zoom.Get<CanvasGroup>("group").alpha);

            PlayerPrefs.SetInt(MenuTextKeys.collectionKey1, 1);
            sections.Get<SectionButton>("deltaButton").GetComponent<Button>().Click();
            // Ends on the collection tab after visiting decks twice, so Escape acts from the
            // collection screen.
            foreach (string tab in new[] { "collectionButton", "decksButton", "decksButton", "collectionButton" }) deltas.Get<Button>(tab).Click();
            Input.PressKey(KeyCode.Escape);
            FrameLoop.RunFor(1f);
            Assert.Equal(-1080f, deltas.GetComponentInChildren<SlidePanel>(true).transform.localPosition.x);
            Assert.Empty(exceptions);
        }
    }
}
