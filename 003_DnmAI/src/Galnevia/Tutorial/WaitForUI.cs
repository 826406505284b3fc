/*
 * Update-driven operation that completes once the named UI exists and is opened.
 */
namespace Galnevia.Tutorial {
    public class WaitForUI : UpdateOperation {

        private UIName name;
        private bool waitTransition;

        public WaitForUI(UIName name,bool waitTransition = true,float timeout = -1)
            : base(timeout) {
            this.name = name;
            this.waitTransition = waitTransition;
        }

        protected override void OnUpdate() {
            UIView view = Singleton<UIManager>.Instance.FindUI(name, false);
            if (view == null) return;
            if (!view.IsOpened) return;
            // When waitTransition is true, it also waits until neither the view nor the page is
            // transitioning.
            if (!waitTransition || (!view.IsTransiting && !Singleton<UIManager>.Instance.IsPageTransition)) {
                Done();
            }
        }
    }
}
