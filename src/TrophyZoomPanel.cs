/*
 * Shows a trophy in an overlay with its front and back sprites, title, description with points,
 * and the date it was obtained. Show fills the fields and fades the panel in, and the quit
 * listener added in Awake fades it back out. Alpha, interactability and raycast blocking are
 * switched together, so a hidden panel neither shows nor catches clicks.
 */
using DG.Tweening;
using quarefen.jalrolix.commons;
using quarefen.jalrolix.commons.models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TrophyZoomPanel : MonoBehaviour
{
    [SerializeField]
    private Image trophyImage = null;
    [SerializeField]
    private Image trophyBackground = null;
    [SerializeField]
    private TextMeshProUGUI titleText = null;
    [SerializeField]
    private TextMeshProUGUI descriptionText = null;
    [SerializeField]
    private TextMeshProUGUI obtentionText = null;
    [SerializeField]
    private Button quitButton = null;

    [SerializeField]
    private CanvasGroup group = null;

    private void Awake()
    {
        gameObject.SetActive(true);
        quitButton.onClick.AddListener(() =>
        {
            group.DOFade(0f, 0.3f);
            group.interactable = false;
            group.blocksRaycasts = false;
        });
        // The panel starts transparent and ignores input until Show is called.
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
    }

    public void Show(Sprite front, Sprite back, Trophy trophy)
    {
        trophyImage.sprite = front;
        trophyBackground.sprite = back;
        titleText.text = trophy.title;
        descriptionText.text = $"{trophy.description}\n<size=90%>Ce trophée vous a rapporté {trophy.points} <sprite=0></size>";
        // The date is converted to local time and formatted with the French culture's "f" pattern,
        // a long date with a short time.
        obtentionText.text = $"Trophée obtenu le {trophy.obtentionDate.ToLocalTime().ToString("f", System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR"))}";
        group.DOFade(1f, 0.3f);
        group.interactable = true;
        group.blocksRaycasts = true;
    }
}
