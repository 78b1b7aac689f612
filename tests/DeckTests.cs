/*
 * Exercises the deck screens of a booted menu. It covers listing, previewing and deleting decks,
 * building a new deck from the collection picker, and editing an existing deck by dragging,
 * binning and re-picking cards. It also covers the save checks that refuse incomplete decks,
 * repeated bonus values and duplicate names. The helpers open the decks tab, open the editor on a
 * new or selected deck and wait until it has loaded, then read slots as front ids with 0 for an
 * empty slot. Asserts therefore compare plain int arrays.
 */
using System.Collections.Generic;
using System.Linq;
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.decks.ui;
using quarefen.management.game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DeckTests : MenuTest
    {
        /// <summary>
        /// Clicks the decks tab and returns its panel, which holds the list, add, edit and delete
        /// buttons the helpers use.
        /// </summary>
        DecksPanel OpenDecks()
        {
            deltas.Get<Button>("decksButton").Click();
            return deltas.Get<DecksPanel>("decksPanel");
        }

        /// <summary>
        /// Steps one frame before reading the rows, so that the list reflects the last change, such
        /// as a deletion.
        /// </summary>
        static DeckUI[] DeckList(DecksPanel panel)
        {
            FrameLoop.Step();
            return panel.Get<GameObject>("decksParent").GetComponentsInChildren<DeckUI>();
        }

        [Fact]
        public void Decks_are_listed_previewed_and_deleted()
        {
            BootMenu();
            DecksPanel panel = OpenDecks();
            DeckPreviewPanel preview = panel.Get<DeckPreviewPanel>("deckPreviewPanel");
            // Front id of the top card in the preview's first stack identifies which deck is
            // previewed: 7 for the first listed deck and 1 for the second.
            int Previewed() => preview.Get<List<DeltaUI>>("firstStack")[0].Delta.Front.Id;
            Assert.True(panel.gameObject.activeSelf);
            DeckUI[] list = DeckList(panel);
            Assert.Equal(new[] { "Deck du tournoi", "Premier deck" }, list.Select(d => Text(d, "deckName")));
            Assert.Equal(7, Previewed());

            ((IPointerClickHandler)list[1]).OnPointerClick(null);
            Assert.Equal(1, Previewed());
            Assert.Equal(new[] { false, true }, list.Select(d => d.Get<GameObject>("selectedImage").activeSelf));

            panel.Get<Button>("deleteDeck").Click();
            Assert.Equal("Etes vous sûr de vouloir supprimer ce deck ?", PopupText);
            Answer(true);
            // Waits until the profile holds one deck before reading the list; the remaining deck
            // is then previewed again with front 7.
            Run(() => Profile.decks.Count == 1);
            Assert.Equal(new[] { "Deck du tournoi" }, DeckList(panel).Select(d => Text(d, "deckName")));
            Assert.Equal(7, Previewed());
            Assert.Empty(exceptions);
        }

        /// <summary>The deck editor opened on the deck the list selects (the last one when no index is given), or a new deck.</summary>
        List<DeltaEditor> Edit(int listIndex = -1)
        {
            DecksPanel panel = OpenDecks();
            if (listIndex < 0) panel.Get<Button>("addDeck").Click();
            else
            {
                ((IPointerClickHandler)DeckList(panel)[listIndex]).OnPointerClick(null);
                panel.Get<Button>("editDeck").Click();
            }
            // Waits until the editor exists and the Loading scene is no longer valid, so the slots
            // returned belong to a loaded editor.
            Run(() => editor && !UnityEngine.SceneManagement.SceneManager.GetSceneByName("Loading").IsValid());
            return editor.Get<List<DeltaEditor>>("deltaEditors");
        }

        /// <summary>Picks a card for an empty slot; returns the fronts the picker offered.</summary>
        int[] Pick(DeltaEditor slot, int front)
        {
            slot.Get<Button>("addButton").Click();
            // The picker's rows are read before the tap, so the returned fronts are exactly the
            // options offered for this slot.
            DeltaUI[] offered = picker.Get<CollectionPanel>("collectionPanel").Get<Transform>("deltaParent").GetComponentsInChildren<DeltaUI>();
            Tap(offered.First(d => d.Delta.Front.Id == front));
            return Fronts(offered.Select(d => d.Delta));
        }

        /// <summary>
        /// Empties a slot by dragging its card onto the bin panel.
        /// </summary>
        void Bin(DeltaEditor slot) { Drag(slot.deltaUI, editor.Get<BinPanel>("binPanel")); }

        void Save()
        {
            editor.Get<Button>("saveButton").Click();
        }

        /// <summary>
        /// Null cards map to 0, so a saved or incomplete deck shows zeros where cards are missing.
        /// </summary>
        static int[] Fronts(IEnumerable<Delta> cards) { return cards.Select(d => d == null ? 0 : d.Front.Id).ToArray(); }

        /// <summary>
        /// A slot without a card UI reads as 0, matching the other overload.
        /// </summary>
        static int[] Fronts(List<DeltaEditor> slots) { return slots.Select(s => s.deltaUI ? s.deltaUI.Delta.Front.Id : 0).ToArray(); }

        [Fact]
        public void A_new_deck_is_picked_from_the_collection_renamed_and_put()
        {
            BootMenu();
            List<DeltaEditor> slots = Edit();
            // A new deck opens with twelve empty slots, which read as twelve zeros.
            Assert.Equal(new int[12], Fronts(slots));
            // Slot k takes front k + 1, so the slots read 1 to 12 afterwards.
            for (int k = 0; k < 12; k++) Pick(slots[k], k + 1);
            Assert.Equal(Enumerable.Range(1, 12), Fronts(slots));
            // Escape twice and the cancel button once each raise the same discard question;
            // answering no every time keeps the editor and its picks.
            foreach (bool escape in new[] { true, false, true })
            {
                // One frame is stepped after Escape before the popup text is read.
                if (escape) { Input.PressKey(KeyCode.Escape); FrameLoop.Step(); }
                else editor.Get<Button>("cancelButton").Click();
                Assert.Equal("Tous les changements faits à ce deck seront perdus, Valider ?", PopupText);
                Answer(false);
            }

            editor.Get<Button>("renameButton").Click();
            RenamePanel rename = editor.Get<RenamePanel>("renamePanel");
            Assert.Equal("Nouveau Deck", rename.field.text);
            rename.field.text = "Mon deck";
            rename.confirmButton.Click();
            Assert.Equal("Mon deck", Text(editor, "deckName"));

            Save();
            Assert.Equal("Êtes vous sûrs que vous voulez sauvegarder ce deck", PopupText);
            Answer(true);
            Run(MenuShown);
            Deck saved = Profile.decks.Single(d => d.name == "Mon deck");
            Assert.Equal(Enumerable.Range(1, 12), Fronts(saved.Deltas));
            // The new deck joins the two existing decks, giving three.
            Assert.Equal(3, Profile.decks.Count);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void A_deck_is_edited_by_swap_and_bin_refused_while_incomplete_and_patched()
        {
            BootMenu();
            List<DeltaEditor> slots = Edit(1);
            Assert.Equal(Enumerable.Range(1, 12), Fronts(slots));
            // Dropping slot 0's card on slot 1 swaps fronts 1 and 2; binning slot 11 then leaves a
            // 0 at the end.
            Drag(slots[0].deltaUI, slots[1]);
            Bin(slots[11]);
            Assert.Equal(new[] { 2, 1, 3, 4, 5, 6, 7, 8, 9, 10, 11, 0 }, Fronts(slots));
            // The bin panel is hidden again once the drag has finished.
            Assert.False(editor.Get<BinPanel>("binPanel").gameObject.activeSelf);

            Save();
            Assert.Equal("Impossible de sauvegarder ce deck car il n'est pas complet", PopupText);
            Answer(true);
            // After the refused save, the empty slot's picker offers the seven fronts 12 to 18,
            // and front 13 is taken.
            Assert.Equal(Enumerable.Range(12, 7), Pick(slots[11], 13));

            // Pausing, scanning and resuming raises a trophy popup, which must be answered before
            // the save goes through.
            ApplicationCloseHandler.Instance.SendMessage("OnApplicationPause", true);
            Scanned("scan-001");
            ApplicationCloseHandler.Instance.SendMessage("OnApplicationPause", false);
            Run(() => PopupText == "Vous avez 2 nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !");
            Answer(true);
            Save();
            Answer(true);
            Run(MenuShown);
            Deck saved = Profile.decks.Single(d => d.name == "Premier deck");
            Assert.Equal(new[] { 2, 1, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13 }, Fronts(saved.Deltas));
            // The edited deck keeps id 1 instead of being saved as a new deck.
            Assert.Equal(1, saved.id);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void Saving_refuses_three_of_one_bonus_value_but_not_three_starts_and_a_taken_name()
        {
            // Logs in and scans two items before the menu boots, so those scans are part of the
            // collection the editor offers below.
            Login();
            Scanned("scan-003");
            Scanned("scan-004");
            BootMenu();
            List<DeltaEditor> slots = Edit(1);
            Bin(slots[2]);
            // Putting front 29 in slot 2 leads the save to report a bonus value used more than
            // twice.
            Pick(slots[2], 29);
            Save();
            Assert.Equal("Vous ne pouvez pas avoir plus de 2 fois la même valeur de bonus dans votre deck !", PopupText);
            Answer(true);

            // Refills the first three slots with 13, 17 and 42, which passes the bonus check and
            // reaches the name check.
            foreach (int k in new[] { 0, 1, 2 }) Bin(slots[k]);
            Pick(slots[0], 13);
            Pick(slots[1], 17);
            Pick(slots[2], 42);
            editor.Get<Button>("renameButton").Click();
            editor.Get<RenamePanel>("renamePanel").field.text = "Deck du tournoi";
            editor.Get<RenamePanel>("renamePanel").confirmButton.Click();
            Save();
            Assert.Equal("Êtes vous sûrs que vous voulez sauvegarder ce deck", PopupText);
            Answer(true);
            // The name clash shows only after the confirmation; the profile keeps its two decks
            // with their old names.
            Run(() => PopupText == "Un autre de vos deck a le même nom, vous ne pouvez pas nommer celui ci de la même maniere.");
            Assert.Equal(new[] { "Premier deck", "Deck du tournoi" }, Profile.decks.Select(d => d.name));
            Assert.Empty(exceptions);
        }
    }
}
