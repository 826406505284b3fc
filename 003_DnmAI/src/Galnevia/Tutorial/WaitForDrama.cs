/*
 * Operation that waits for the drama popup to finish. If the Drama UI is missing or inactive, it
 * completes at once. Otherwise it moves the panel to the tutorial side and waits for
 * DramaCompleteEvent, which completes it, or ErrorEvent, which cancels it.
 */
using UnityEngine;

namespace Galnevia.Tutorial{

    public class WaitForDrama : ITutorialOperation
    {

        #region 屬性

        private bool isCancel;
        private bool isDone;
        public bool IsCancel { get { return isCancel; } }
        public bool IsDone { get { return isDone; } }

        #endregion

        private DramaController dramaPanel;

        #region 函數

        public WaitForDrama()
        {
            dramaPanel = Singleton<UIManager>.Instance.FindUI(UIName.Drama, false) as DramaController;
            if (dramaPanel == null || !dramaPanel.gameObject.activeInHierarchy)
            {
                // Clean returns early here because dramaPanel is null or not yet hooked up.
                DramaEndHandler();
                return;
            }
            TutorialManager.Instance.MoveToTutorial(dramaPanel.gameObject);
            dramaPanel.DramaCompleteEvent += DramaEndHandler;
            dramaPanel.ErrorEvent += ErrorHandler;
        }

        private void ErrorHandler(UIView target, string msg)
        {
            Stop();
        }

        private void DramaEndHandler()
        {
            Clean();
            isDone = true;
        }

        public void Stop()
        {
            Clean();
            isCancel = true;
        }

        private void Clean()
        {
            // Nulling dramaPanel below means a second Clean does nothing, so handlers are removed
            // and the panel is moved back only once.
            if (dramaPanel == null) return;
            dramaPanel.DramaCompleteEvent -= DramaEndHandler;
            dramaPanel.ErrorEvent -= ErrorHandler;
            TutorialManager.Instance.MoveToUI(dramaPanel.gameObject);
            dramaPanel = null;
        }

        #endregion

        public void UpdateState()
        {
        }
    }
}
