/*
 * UI badge whose label shows a count, capped as 99+, or an exclamation mark. It fades the object
 * in on Show and out on Hide.
 */
using UnityEngine;

public class NotifyMark : MonoBehaviour
{
	const int MAX_DISPLAY_NUM = 99;
	public UILabel countField;
    public bool isNumber = true;

	AlphaOperation currentTween;

    public void Show(int count)
    {
        // Stopping the running fade first keeps two fades from acting on the object at the same
        // time.
        Stop();

        if (isNumber)
        {
            if (count <= MAX_DISPLAY_NUM)
            {
                countField.text = count.ToString();
            }
            else
            {
                // For example, a count of 150 reads 99+.
                countField.text = MAX_DISPLAY_NUM + "+";
            }
        }
        else
        {
            countField.text = "!";
        }

        currentTween = new AlphaOperation(gameObject, 0.5f);
        currentTween.ToValue = 1.0f;
        currentTween.Execute(TweenEndHandler);
    }

    public void Hide()
    {
        Stop();

        countField.text = string.Empty;
        currentTween = new AlphaOperation(gameObject, 0.5f);
        currentTween.ToValue = 0.0f;
        currentTween.Execute(TweenEndHandler);
    }

	void TweenEndHandler(IOperation op)
	{
		// Lets Stop know that no fade is in progress.
		currentTween = null;
	}
	
	public void Stop()
	{
		if (currentTween != null)
		{
			currentTween.Stop();
			currentTween = null;
		}
	}
}
