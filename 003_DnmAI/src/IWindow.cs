/*
 * Window contract for opening, returning, showing, hiding and closing, with animated show and hide
 * driven by a TweenerPool.
 */
using System;
using UnityEngine;

public interface IWindow
{
	void Open(object obj = null);

	void Return(object obj = null);

	void Show(object obj = null);

	void Hide();

	void Close();

	void AnimatedHide(Action onComplete, object obj = null);

	void AnimatedShow(object obj = null);

	bool HasAnimation();

	TweenerPool WindowAnimation { get; set; }
}
