/*
 * End-of-battle form that shows the result, the player's identity, the boss picture, and either
 * the 12-card deck or a newly won trophy. Prepare fills every element and wires the main-menu
 * button to submit true and the map button to submit false. On a victory, Prepare first reports
 * the boss as beaten and keeps the loader up until the reply decides between trophy and deck. Show
 * stores the callbacks and slides in, then may raise a tutorial prompt. Prepare must run before
 * Show or Hide because it is what finds the SlidePanel.
 */
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.services;
using quarefen.jalrolix.ui;
using quarefen.VSS;
using quarefen.VSS.defaults;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.game.ui
{
    public class EndGameView : FormView<BattleData, bool>
    {
        public event Action OnCanCloseMentor = default;

        private SlidePanel slidePanel;
        public event Action<string, Action, bool> OnShowTutoKey;

        Action<bool> Submit;
        Action Cancel;

        [SerializeField] Button backToMap = default;
        [SerializeField] Button backToMain = default;

        [SerializeField] TextMeshProUGUI resultText;

        [SerializeField] GameObject loader;

        [Header("Player")]
        [SerializeField] Image blason = default;
        [SerializeField] Image head = default;
        [SerializeField] Image nameBanner = default;
        [SerializeField] TextMeshProUGUI name = default;
        [Header("Boss")]
        [SerializeField] Image bossPicture = default;


        [Header("Deck")]
        [SerializeField] GameObject deckParent = default;
        [SerializeField] TextMeshProUGUI deckTitle = default;
        [SerializeField] List<DeltaUI> deltas;

        [Header("Trophy")]
        [SerializeField] HubyTrophies availableTrophies = default;
        [SerializeField] GameObject trophyParent = default;
        [SerializeField] Image trophyBackground = default;
        [SerializeField] Image trophyImage = default;
        [SerializeField] TextMeshProUGUI trophyDescription = default;

        public override void Prepare(BattleData battle)
        {
            base.Prepare(battle);

            loader.SetActive(true);
            deckParent.SetActive(false);
            trophyParent.SetActive(false);

            // Show and Hide both depend on this panel, which only exists after Prepare.
            slidePanel = GetComponentInChildren<SlidePanel>();

            // Existing listeners are removed before adding new ones, so calling Prepare again does
            // not make one click submit several times.
            backToMain.onClick.RemoveAllListeners();
            backToMain.onClick.AddListener(() =>
            {
                // Submit is set only by Show. A click before Show does nothing because of the
                // null-conditional call.
                Submit?.Invoke(true);
            });

            backToMap.onClick.RemoveAllListeners();  
            backToMap.onClick.AddListener(()=> { Submit?.Invoke(false); });

            // isVictory is nullable, and no value means a draw.
            if(battle.isVictory.HasValue)
            {
                resultText.text = battle.isVictory.Value ? "Victoire !" : "Défaite";
            }
            else
            {
                resultText.text = "Egalité";
            }

            ProfileService ps = Services.Instance.GetService<ProfileService>();

            blason.sprite = ps.Profile.clan.blason;
            head.sprite = ps.Profile.avatar.headSprite;
            nameBanner.sprite = ps.Profile.clan.underBlasonBanner;
            name.text = ps.Profile.user;

            bossPicture.sprite = battle.bossSprite;
            ManageDeckDisplay(battle);
            // Only a victory goes through the server call. A defeat or a draw shows the deck
            // straight away.
            if (battle.isVictory.HasValue && battle.isVictory.Value)
            {
                var bs = Services.Instance.GetService<BossService>();
                bs.SendBossBeaten(( success, trophy) =>
                {
                    if (trophy != null)
                    {
                        // Trophy art comes from the availableTrophies asset, keyed by the id the
                        // server returns.
                        trophyBackground.sprite = availableTrophies[trophy.id].backgroundSprite;
                        trophyImage.sprite = availableTrophies[trophy.id].sprite;
                        trophyDescription.text = "NOUVEAU TROPHÉE :\n" + trophy.description;
                        trophyParent.SetActive(true);
                        deckParent.SetActive(false);
                        // The profile is refreshed before the loader hides, so unseenTrophies
                        // includes the new trophy. If the count is 3, for example, the plural
                        // message reads "Vous avez 3 nouveaux trophées...".
                        ps.GetProfile((_)=> { loader.SetActive(false);
                            if (ps.Profile.unseenTrophies > 0)
                            {
                                PopupView popup = UtilsManager.Instance.CreatePopup();
                                string popupMessage = "Vous avez un nouveau trophée, rendez-vous dans le menu principal, section challenges pour l'admirer !";
                                if (ps.Profile.unseenTrophies > 1)
                                {
                                    popupMessage = "Vous avez "+ps.Profile.unseenTrophies+" nouveaux trophées, rendez-vous dans le menu principal, section challenges pour les admirer !";
                                }
                                PopupViewData data = new PopupViewData() { message = popupMessage, popupType = PopupType.alert, yesText = "Ok"};
                                popup.Prepare(data);
                                popup.Show((result) => { }, () => { });
                            }
                        }, false);
                    }
                    else
                    {
                        // With no trophy returned, the deck takes the trophy's place.
                        trophyParent.SetActive(false);
                        deckParent.SetActive(true);
                        loader.SetActive(false);
                    }
                }, battle.bossId);
            }
            else
            {
                deckParent.SetActive(true);
                loader.SetActive(false);
            }
        }

        void ManageDeckDisplay(BattleData data)
        {
            // Exactly 12 entries are copied, so both the deltas list and the deck must hold at
            // least 12.
            for(int i = 0; i < 12; i++)
            {
                deltas[i].SetDelta(data.playerDeck.Deltas[i]);
            }
            if (data.isVictory.HasValue)
            {
                deckTitle.text = data.isVictory.Value ? "Deck victorieux" :"Deck vaincu";
            }
            else
            {
                deckTitle.text = "Deck";
            }
        }

        public override void Hide()
        {
            slidePanel.SlideOutRight();
        }

        public override void Show(Action<bool> onSubmit, Action onCancel)
        {
            Submit = onSubmit;
            Cancel = onCancel;
            // The tutorial check runs only after the slide-in animation finishes.
            slidePanel.SlideIn(()=> {
                var ps = Services.Instance.GetService<ProfileService>();
                // The invitation appears only for a tutorial battle on a demo profile. Both events
                // are invoked without null checks, so in that case they must have subscribers.
                if (viewData.isTuto && ps.Profile.isDemoProfile)
                {
                    OnShowTutoKey.Invoke(GameTutoKeys.CONNECTION_INVITATION, ()=> { }, true);
                    OnCanCloseMentor.Invoke();
                }
            });
        }
    }  
}
