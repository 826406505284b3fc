/*
 * Tutorial step that scrolls a UIList to one data item, locks dragging, and waits for the player
 * to click that item. The constructor starts the scroll. When the list stops moving, either at
 * once or through MoveEndEvent, MoveEndHandler hooks a TutorialListener on the target and shows
 * the mask and an optional tip. A valid click calls Done. A destroyed or unusable target calls
 * Stop. Both run Clean, which restores dragging, hides the mask and tip, and drops the list
 * references. Callers poll IsDone and IsCancel.
 */
using Galnevia.Tutorial;
using System;
using UnityEngine;

namespace Galnevia.Tutorial {
    public class DNMClickListItem : ITutorialOperation {

        #region 屬性

        private bool isDone;
        private bool isCancel;
        public bool IsDone { get { return isDone; } }
        public bool IsCancel { get { return isCancel; } }

        #endregion

        #region 區域變數

        private TutorialListener listener;
        private UIList listView;
        /// <summary>
        /// Holds the list's drag setting from before construction, so Clean can put it back.
        /// </summary>
        private bool defaultDragable;
        private object listItem;
        private int tipID;
        private AbstractItemRenderer renderer;

        #endregion

        #region 函數

        public DNMClickListItem(UIList listView, object listItem, int tipID) {
            this.listView = listView;
            this.listItem = listItem;
            this.tipID = tipID;
            defaultDragable = listView.IsDragable;
            listView.IsDragable = false;
            listView.MoveToData(listItem, true);
            // If the scroll is still animating, target lookup waits for MoveEndEvent; otherwise it
            // happens immediately.
            if (listView.IsMoving)
            {
                listView.MoveEndEvent += MoveEndHandler;
            }
            else
            {
                MoveEndHandler();
            }
        }

        private void MoveEndHandler() {
            // Unsubscribes first, so a deferred call runs only once.
            listView.MoveEndEvent -= MoveEndHandler;
            renderer = listView.FindItemRendererByData(listItem);
            if (renderer != null) {
                Transform target = null;
                GameObject targetGo = null;
                // For ButtonListItem, the click target and tip anchor are its command button, not
                // the whole row.
                if (renderer is ButtonListItem) { //trun tip gameObject to child if item is ButtonItem
                    ButtonListItem item = (ButtonListItem)renderer;
                    targetGo = item.btnCommand.gameObject;
                    target = item.btnCommand.transform;
                }
                else {
                    targetGo = renderer.gameObject;
                    target = targetGo.transform;
                }
                // The target must have a collider and be active in the hierarchy to receive a
                // click; otherwise the step cancels.
                if (targetGo != null && target != null && targetGo.collider != null && targetGo.activeInHierarchy) {
                    listener = TutorialListener.Get(targetGo);
                    listener.ClickEvent += ClickHandler;
                    listener.DestroyEvent += DestroyHandler;
                    TutorialManager.Instance.ShowMask();
                    // The whole renderer is moved to the tutorial side, even when the listener
                    // sits on the child button.
                    TutorialManager.Instance.MoveToTutorial(renderer.gameObject);
                    // A tipID of zero or below shows no tip.
                    if (tipID > 0) {
                        TutorialManager.Instance.ShowTip(ConstDataUtil.GetTutorialTip(tipID), target);
                    }
                }
                else {
                    Debug.LogWarning("項目不可操作");
                    Stop();
                }
            }
            else {
                Debug.LogWarning("找不到對象");
                Stop();
            }
        }

        public void Stop() {
            isCancel = true;
            Clean();
        }

        private void Done() {
            isDone = true;
            Clean();
        }

        private void DestroyHandler() {
            listener.ClickEvent -= ClickHandler;
            listener.DestroyEvent -= DestroyHandler;
            Stop();
        }

        private void ClickHandler() {
            //check click is selected
            if (listView is CardSelector) {
                CardSelector container = (CardSelector)listView;
                if (!container.SelectedList.Contains((CardItem)listItem)) return;
            }
            else if (listView is ItemSelector) {
                ItemSelector container = (ItemSelector)listView;
                if (!container.SelectedList.Contains((BackpackItem)listItem)) return;
            }

            listener.ClickEvent -= ClickHandler;
            listener.DestroyEvent -= DestroyHandler;
            Done();
        }

        private void Clean() {
            TutorialManager.Instance.HideMask();
            TutorialManager.Instance.HideTip();
            listView.IsDragable = defaultDragable;
            // Removing MoveEndHandler here covers a Stop that arrives before the scroll finishes.
            listView.MoveEndEvent -= MoveEndHandler;
            if (listener != null) {
                listener.ClickEvent -= ClickHandler;
                listener.DestroyEvent -= DestroyHandler;
				// Both the listener's object and the renderer are returned to the UI side.
				TutorialManager.Instance.MoveToUI (listener.gameObject);
                listener = null;
            }
            if (renderer != null) {
				TutorialManager.Instance.MoveToUI(renderer.gameObject);
            }
            listItem = null;
            listView = null;
        }

        #endregion

        /// <summary>
        /// No polling is needed; the state changes only through the event handlers.
        /// </summary>
        public void UpdateState() {
        }
    }
}
