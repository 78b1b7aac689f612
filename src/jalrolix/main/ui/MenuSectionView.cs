/*
 * Drives a bottom menu of five section buttons, keeping exactly one of them highlighted and
 * reporting each section change to the callback given by Show. Awake maps each MenuSection value
 * to its button and wires the clicks. Every section except Play also registers a back-button
 * action that returns to Play. Awake ends on Play before any callback is stored, so that first
 * selection is not reported.
 */
using quarefen.jalrolix.main.ui;
using quarefen.VSS;
using quarefen.VSS.services;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class MenuSectionView : FormView<MenuSection, MenuSection>
    {
        #region INSPECTOR EXPOSED
        [Header("Buttons")]
        [SerializeField]
        private SectionButton deltaButton;

        [SerializeField]
        private SectionButton reconButton;

        [SerializeField]
        private SectionButton playButton;

        [SerializeField]
        private SectionButton questsButton;

        [SerializeField]
        private SectionButton shopButton;
        #endregion

        /// <summary>
        /// Holds the five sections wired in Awake; a section missing from it would throw on lookup
        /// in OnChangeSection.
        /// </summary>
        private Dictionary<MenuSection, SectionButton> sectionButtons;
        private Action<MenuSection> changeSectionCallback;
        private SectionButton lastSelected;

        private void Awake()
        {
            sectionButtons = new Dictionary<MenuSection, SectionButton>()
            {
                {MenuSection.Delta, deltaButton },
                {MenuSection.Recon, reconButton },
                {MenuSection.Play, playButton },
                {MenuSection.Quests, questsButton },
                {MenuSection.Shop, shopButton },
            };

            deltaButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
                {
                    OnChangeSection(MenuSection.Play);
                });
                OnChangeSection(MenuSection.Delta);
            });

            reconButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
                {
                    OnChangeSection(MenuSection.Play);
                });
                OnChangeSection(MenuSection.Recon);
            });

            playButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnChangeSection(MenuSection.Play);
            });

            questsButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
                {
                    OnChangeSection(MenuSection.Play);
                });
                OnChangeSection(MenuSection.Quests);
            });

            shopButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                Services.Instance.GetService<BackButtonService>().MapBackButton(() =>
                {
                    OnChangeSection(MenuSection.Play);
                });
                OnChangeSection(MenuSection.Shop);
            });

            OnChangeSection(MenuSection.Play);
        }

        /// <summary>
        /// Selects the given section and, if Show has already stored a callback, reports it.
        /// </summary>
        public override void Prepare(MenuSection menuSection)
        {
            OnChangeSection(menuSection);
        }

        /// <summary>
        /// Only stores the callback; the view itself is not shown or animated here.
        /// </summary>
        public override void Show(Action<MenuSection> onChangeSection, Action onCancel)
        {
            changeSectionCallback = onChangeSection;
        }

        public override void Hide()
        {
        }

        private void OnChangeSection(MenuSection section)
        {
            // Unity's bool test is false when the field is null or the object was destroyed.
            // Picking the current section again unselects and reselects the same button, which
            // replays its opening animation.
            if (lastSelected)
            {
                lastSelected.OnUnselect();
            }
            lastSelected = sectionButtons[section];
            lastSelected.OnSelection();
            changeSectionCallback?.Invoke(section);
        }
    }
}
