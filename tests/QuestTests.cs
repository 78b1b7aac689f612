using System.Collections.Generic;
using System.Linq;
using quarefen.jalrolix.main.ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class QuestTests : MenuTest
    {
        [Fact]
        public void Quests_come_from_the_server_one_is_replaced_and_trophies_are_listed_and_zoomed()
        {
            Login();
            Scanned("scan-001");
            BootMenu();
            DefiHolder holder = quests.Get<DefiHolder>("defisHolder");
            TableauManager tableau = quests.Get<TableauManager>("tableauManager");
            DefiManager[] Slots()
            {
                FrameLoop.Step();
                return new[] { "DefiTopTransform", "DefiMiddleTransform", "DefiDownTransform" }.Select(t => holder.Get<Transform>(t).GetComponentInChildren<DefiManager>()).ToArray();
            }
            Run(() => Text(tableau, "wokiCompleted") == "1");
            Assert.Equal(new[] { "1", "0", "0" }, new[] { "wokiCompleted", "bonusCompleted", "clanCompleted" }.Select(f => Text(tableau, f)));
            DefiManager[] slots = Slots();
            Assert.Equal(new[] { typeof(DefiManagerWoky), typeof(DefiManagerBonus), typeof(DefiManagerClan) }, slots.Select(d => d.GetType()));
            Assert.Equal(new[] { 4, 2, 3 }, slots.Select(d => d.Get<int>("defiId")));
            Assert.Equal("Scanne ce monstre pour gagner plus de lux. <line-height=120%>\n Gagne 100 <sprite=0>", Text(slots[0], "text"));

            slots[1].GetComponentInChildren<Button>().Click();
            Run(() => Slots()[1] && Slots()[1].Get<int>("defiId") == 5);
            Assert.IsType<DefiManagerBonus>(Slots()[1]);

            sections.Get<SectionButton>("questsButton").GetComponent<Button>().Click();
            List<TrophyRow> rows = quests.Get<TrophiesView>("trophiesView").Get<List<TrophyRow>>("rows");
            TrophyObject[] trophies = rows.SelectMany(r => r.Get<List<TrophyObject>>("trophyObjects")).ToArray();
            Assert.Equal(new[] { true, true, true, false }, trophies.Select(t => t.Get<Button>("button").interactable));
            FrameLoop.Step();
            trophies[0].Get<Button>("button").Click();
            FrameLoop.RunFor(0.5f);
            TrophyZoomPanel zoom = quests.Get<TrophiesView>("trophiesView").Get<TrophyZoomPanel>("zoomPanel");
            Assert.Equal(1f, zoom.Get<CanvasGroup>("group").alpha);
            Assert.Equal("Bienvenue", Text(zoom, "titleText"));
            Assert.Equal("Tu as rejoint un clan.\n<size=90%>Ce trophée vous a rapporté 5 <sprite=0></size>", Text(zoom, "descriptionText"));
            Assert.Contains("janvier 2024", Text(zoom, "obtentionText"));
            Assert.Empty(exceptions);
        }
    }
}
