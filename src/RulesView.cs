/*
 * Slide view for the rules screen. Prepare binds the close button to Hide and first clears earlier
 * listeners, so repeated Prepare calls don't stack handlers. Hiding slides the view out to the
 * right.
 */
using quarefen.jalrolix.commons.ui;
using quarefen.jalrolix.main.ui;
using UnityEngine;
using UnityEngine.UI;

public class RulesView : SlideView
{
    [SerializeField] private Button closeButton;

    public override void Prepare(System.Action callback)
    {
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            Hide();
        });

        base.Prepare(callback);
    }

    public override void Hide(System.Action callback)
    {
        Hide(SlideHideDirection.Right, callback);
    }
}
