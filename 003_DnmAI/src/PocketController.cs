/*
 * Binds the pocket list to the item module's current pocket skills when Show is called.
 */
using UnityEngine;

public class PocketController : MonoBehaviour
{
    public UISimpleList pocketList;

    public void Show()
    {
        pocketList.DataProvider = ModuleBase<ItemModule>.Instance.CurrentPocket.SkillList;
    }
}
