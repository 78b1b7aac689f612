using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.decks.ui;
using quarefen.jalrolix.main.recon;
using quarefen.jalrolix.main.ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScanTests : MenuTest
    {
        [Fact]
        public void A_scanned_card_shows_its_rewards_and_refreshes_the_collection_and_quests()
        {
            BootMenu();
            AndroidDevice.grantedPermissions.Clear();
            AndroidDevice.askedPermissions.Clear();
            AndroidDevice.grantWhenAsked = false;
            int settingsOpened = AndroidDevice.settingsOpened;
            CameraSees("https://www.card-scan.example/c/scan-001");
            RecoScreen screen = recon.Get<RecoScreen>("recoScreen");
            DeltaResultUI result = screen.Get<DeltaResultUI>("deltaResultUI");
            Button start = screen.Get<Button>("startScanButton");

            start.Click();
            Run(() => Popup);
            Assert.StartsWith("Vous avez refusé l'accès à l'appareil photo", PopupText);
            Answer(true);
            Assert.Equal(settingsOpened + 1, AndroidDevice.settingsOpened);
            AndroidDevice.grantWhenAsked = true;
            start.Click();
            Run(() => result.gameObject.activeSelf);
            Assert.Equal(new[] { "android.permission.CAMERA", "android.permission.CAMERA" }, AndroidDevice.askedPermissions);
            Assert.Equal(25, result.Get<DeltaUI>("deltaUI").Delta.Front.Id);
            Assert.Equal(new[] { "+ 150", "1", "2 NOUVEAUX TROPHÉES" }, new[] { Text(result, "luxCount"), Text(result, "completedQuestsCount"), Text(result, "trophyDescription") });
            Assert.Equal("Vous avez 2 nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !", PopupText);
            Run(() => Text(deltas.Get<CollectionPanel>("collectionPanel"), "totalCollectionCount") == "19");
            Run(() => Text(quests.Get<TableauManager>("tableauManager"), "wokiCompleted") == "1");

            result.Get<Button>("rescanButton").Click();
            Run(() => result.gameObject.activeSelf);
            Assert.Equal("Cette carte a déjà été scannée.", Text(result, "explainationText"));
            Assert.False(result.Get<GameObject>("newCardParent").activeSelf);

            CameraSees("https://www.other-host.example/c/scan-002");
            result.Get<Button>("rescanButton").Click();
            Run(() => PopupText == "Une erreur inconnue est survenue, voulez-vous réessayer ?");
            Answer(false);
            Assert.Equal(19, Profile.collection.Deltas.Count);
            Assert.True(screen.Get<CanvasGroup>("promptGroup").interactable);

            CameraSees("https://www.card-scan.example/c/scan-999");
            start.Click();
            Run(() => PopupText == "Cette carte n'est pas reconnue.");
            Assert.Equal(2, AndroidDevice.askedPermissions.Count);
            Assert.Empty(exceptions);

            Object.DestroyImmediate(quarefen.VSS.Services.Instance.gameObject);
            RecoScreen offline = new GameObject("offline").AddComponent<RecoScreen>();
            offline.Init(null);
            Assert.False(offline.gameObject.activeSelf);
        }
    }
}
