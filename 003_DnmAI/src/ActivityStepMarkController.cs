/*
 * Shows a threshold value and polls AchievementModule's activity points every frame, lighting the
 * highlight sprite while the points reach or exceed that threshold. Show sets the threshold and
 * its label; before Show the threshold is 0.
 */
using UnityEngine;

public class ActivityStepMarkController : MonoBehaviour
{
    public UISprite SpriteHighline;

    public UILabel LabelValue;

    private int _value;

    void Start()
    {

    }

    void Update()
    {
        int pt = ModuleBase<AchievementModule>.Instance.GetActivityPoint();
        if(pt >= _value)
        {
            NGUITools.SetActive(SpriteHighline.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(SpriteHighline.gameObject, false);
        }
    }

    public void Show(int value)
    {
        _value = value;
        LabelValue.text = _value.ToString();
    }
}
