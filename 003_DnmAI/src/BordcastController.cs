/*
 * Empty view: each lifecycle hook it overrides does nothing.
 */
using UnityEngine;

public class BordcastController : UIView {
	
	protected override void OnShowLater() {
	}

	protected override void OnReset() {
	}

	protected override void OnShow(object info) {
	}

	protected override void OnHideLater() {
	}

	protected override void OnHide() {
	}
}
