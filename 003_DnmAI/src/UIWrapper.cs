/*
 * Shows one view repeatedly for a queue of payloads. Each OnShow enqueues its info and starts the
 * view if it is closed. A black-mask click, when the view is closeable and not transiting, shows
 * the next payload. An empty queue hides the view and then asks UIManager to close this wrapper.
 */
using System.Collections.Generic;

public class UIWrapper<T> : UIViewContainer where T : UIView
{
  public T view;
  private Queue<object> dataQueue = new Queue<object>();

  public override string Title
  {
    get { return string.Empty; }
  }

  protected override void OnShow(object info)
  {
    // The view takes over closeability while the wrapper itself becomes non-closeable. Removing
    // the handler before adding it keeps one subscription across repeated OnShow calls.
    view.IsCloseable = IsCloseable;
    IsCloseable = false;
    Singleton<UIManager>.Instance.BlackMaskClickEvent -= ViewCloseHandler;
    Singleton<UIManager>.Instance.BlackMaskClickEvent += ViewCloseHandler;
      
    dataQueue.Enqueue(info);
    if (!view.IsOpened) {
      ShowNext();
    }
  }

  private void ViewCloseHandler()
  {
    if (view.IsCloseable && !view.IsTransiting) {
      ShowNext();
    }
  }

  protected void ShowNext()
  {
    if (dataQueue.Count == 0) {
      view.Hide(false, ViewHideHandler);
      return;
    }
      
    var showInfo = dataQueue.Dequeue();
    OnShowView(showInfo);
  }

  protected virtual void OnShowView(object data) 
  {
    view.Show(data, null, true);
  }

  private void ViewHideHandler(UIView view)
  {
    Singleton<UIManager>.Instance.Close(this, false);
  }

  protected override void OnHide()
  {
    Singleton<UIManager>.Instance.BlackMaskClickEvent -= ViewCloseHandler;
    base.OnHide();
  }

  protected override void OnHideLater()
  {
    // An open view is left alone here.
    if (!view.IsOpened) {
      view.Hide(true, null);
    }
  }
}
