/*
 * Fills the top bar's battery gauge with the player's progress to the next level and writes their
 * lux count. Without a profile it shows a full gauge and a random lux value.
 */
using quarefen.jalrolix.commons.models;
using quarefen.jalrolix.services;
using quarefen.VSS;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace quarefen.jalrolix.main.ui
{
    public class TopBarSetter : MonoBehaviour
    {
        #region INSPECTOR EXPOSED
        [SerializeField]
        private Image batteryFillerHalo, batteryFillerContour;

        [SerializeField]
        private TextMeshProUGUI wattText, luxText;
        #endregion

        public void UpdateDisplay()
        {
            ProfileService profileService = null;
            if (Services.Instance != null)
            {
                profileService = Services.Instance.GetService<ProfileService>();
            }
            if (profileService != null && profileService.Profile != null) 
            {
                // Cast to float before dividing, so xp 30 with nextLevelXp 120 gives a fill of
                // 0.25 rather than integer division's 0.
                batteryFillerContour.fillAmount = (float)profileService.Profile.xp / profileService.Profile.nextLevelXp;
                batteryFillerHalo.fillAmount = (float)profileService.Profile.xp / profileService.Profile.nextLevelXp;
                luxText.text = profileService.Profile.lux.ToString();
            }
            else
            {
                batteryFillerContour.fillAmount = 1;
                batteryFillerHalo.fillAmount = 1;
                // Int Range excludes its maximum, so the value falls between 0 and 9998.
                luxText.text = UnityEngine.Random.Range(0, 9999).ToString();
            }
        }
    }
}
