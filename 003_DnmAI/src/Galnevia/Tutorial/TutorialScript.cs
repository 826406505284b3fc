/*
 * Base for tutorial scripts. Execute stores data and a callback, then starts a coroutine that
 * drives the subclass's OnTutorial enumerator by hand. Yielded values implementing
 * ITutorialOperation are polled every frame until done or cancelled, and other values pass through
 * to Unity. Stop and Skip only set flags that the loop reads. When the loop ends, OnTerminate runs
 * if the run was cancelled, and the callback reports whether it counts as done.
 */
using System;
using System.Collections;
using UnityEngine;
using JsonFx.Json;

namespace Galnevia.Tutorial
{
    public abstract class TutorialScript : MonoBehaviour
    {
        public delegate void TutorialCallback(bool isDone);

        protected bool skipped;
        private bool isCancel;
        private TutorialCallback callback;
        protected object data;

        #region abstract functions
        /// <summary>
        /// 教學實作
        /// </summary>
        protected abstract IEnumerator OnTutorial(object data);

        /// <summary>
        /// 教學被強制中止後回應
        /// </summary>
        protected abstract void OnTerminate();
        #endregion

        #region public function
        /// <summary>
        /// 是否直接跳過教學
        /// </summary>
        public bool Skipped
        {
            get { return skipped; }
        }

        /// <summary>
        /// 執行教學
        /// </summary>
        public void Execute(object data, TutorialCallback callback)
        {
            this.data = data;
            this.callback = callback;
            StartCoroutine(StartTutorial());
        }

        /// <summary>
        /// 直接結束教學
        /// </summary>
        public virtual void Stop()
        {
            isCancel = true;
        }

        /// <summary>
        /// 跳過教學
        /// </summary>
        public virtual void Skip()
        {
            skipped = true;
            isCancel = true;
        }
        #endregion


        #region private function

        /// <summary>
        /// 開始執行教學
        /// </summary>
        private IEnumerator StartTutorial()
        {
            // MoveNext is called by hand because C# forbids yield return inside a try block that
            // has a catch. An exception in OnTutorial then cancels the run instead of ending the
            // coroutine. A null enumerator skips the loop and reports done.
            IEnumerator enumerator = OnTutorial(data);
            while (isCancel == false && enumerator != null)
            {
                try
                {
                    if (!enumerator.MoveNext())
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(string.Format("教學Exception, message={0}\n{1}", e.Message, e.StackTrace));
                    isCancel = true;
                    break;
                }
                object obj = enumerator.Current;
                ITutorialOperation detector = obj as ITutorialOperation;
                if (detector != null)
                {
                    while (detector.IsCancel == false && detector.IsDone == false)
                    {
                        // A cancel from Stop or Skip stops the pending operation before leaving
                        // the wait. An operation that cancels itself cancels the whole tutorial.
                        if (isCancel)
                        {
                            detector.Stop();
                            break;
                        }
                        detector.UpdateState();

                        yield return 1;
                    }
                    if (detector.IsCancel)
                    {
                        isCancel = true;
                    }
                }
                else
                {
                    yield return obj;
                }
            }

            if (isCancel)
            {
                OnTerminate();
            }

            if(callback != null)
            {
                // True on normal completion or after Skip. False after Stop, an exception or a
                // cancelled operation, unless Skip was also called.
                callback(skipped || !isCancel);
            }
        }
        #endregion
    }
}
