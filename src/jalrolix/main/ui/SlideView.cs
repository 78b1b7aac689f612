/*
 * Base for the menu sections. Prepare caches the child SlidePanel, which Show and Hide then use to
 * slide in or out, so Prepare must run first; Hide without a direction slides left.
 */
using quarefen.jalrolix.commons.ui;
using quarefen.VSS;
using System;

namespace quarefen.jalrolix.main.ui
{
    public class SlideView : AsyncView
    {
        protected SlidePanel slidePanel;

        #region AsyncView

        public override void Prepare(Action callback)
        {
            this.slidePanel = this.GetComponentInChildren<SlidePanel>();
            if (callback != null) callback();
        }

        public virtual void Hide(SlideHideDirection slideHideDirection, Action callback)
        {
            this.slidePanel.SlideOut(slideHideDirection, callback);
        }

        public override void Hide(Action callback)
        {
            this.Hide(SlideHideDirection.Left, callback);
        }

        public override void Show(Action callback)
        {
            this.slidePanel.SlideIn(callback);
        }

        #endregion
    }
}
