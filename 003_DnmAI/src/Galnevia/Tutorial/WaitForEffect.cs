/*
 * Operation that attaches an FXPlayEndDetector to the given object and completes when its finish
 * callback fires; Stop cancels instead. Both paths clear the callback and destroy the added
 * component through NGUITools.Destroy.
 */
namespace Galnevia.Tutorial
{
    using System;
    using UnityEngine;

    public class WaitForEffect : ITutorialOperation
    {
        private bool isCancel;
        private bool isDone;
        private FXPlayEndDetector detector;

        public WaitForEffect(UnityEngine.GameObject go)
        {
            this.detector = go.AddComponent<FXPlayEndDetector>();
            this.detector.onFinishCallback = new Action<IOperation>(this.PlayEndHandler);
        }

        private void Clean()
        {
            // After the first Clean the detector is null, so later calls do nothing.
            if (this.detector != null)
            {
                this.detector.onFinishCallback = null;
                NGUITools.Destroy(this.detector);
                this.detector = null;
            }
        }

        private void PlayEndHandler(IOperation obj)
        {
            this.isDone = true;
            this.Clean();
        }

        public void Stop()
        {
            this.isCancel = true;
            this.Clean();
        }

        public void UpdateState()
        {
        }

        public bool IsDone
        {
            get
            {
                return this.isDone;
            }
        }

        public bool IsCancel
        {
            get
            {
                return this.isCancel;
            }
        }
    }
}
