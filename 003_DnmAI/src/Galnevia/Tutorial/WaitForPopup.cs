/*
 * Update-driven operation that completes once UIManager reports zero open popups.
 */
namespace Galnevia.Tutorial {
    public class WaitForPopup : UpdateOperation {
        public WaitForPopup()
            : base(-1) {
        }

        protected override void OnUpdate() {
            if (Singleton<UIManager>.Instance.PopupNum == 0) {
                Done();
            }
        }
    }
}
