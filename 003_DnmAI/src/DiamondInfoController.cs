/*
 * Keeps two labels showing the player's free and store diamond counts, refreshing them at Start,
 * on later re-enables, and on each OnPlayerDataChanged while enabled.
 */
using UnityEngine;

public class DiamondInfoController : MonoBehaviour
{
    [SerializeField]
    UILabel freeDiamondField;

    [SerializeField]
    UILabel diamondField;

    private bool started = false;

    void Start()
    {
		started = true;
        UpdateText();
    }

    void OnEnable()
    {
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged += UpdateText;
		// Unity calls the first OnEnable before Start, so this flag leaves that first refresh to
		// Start.
		if(started)
			UpdateText();
    }

    void OnDisable()
    {
        ModuleBase<PlayerDataModule>.Instance.OnPlayerDataChanged -= UpdateText;
    }

    void UpdateText()
    {
        freeDiamondField.text = ModuleBase<PlayerDataModule>.Instance.PlayerInfoData.FreeDiamond.ToString();
        diamondField.text = ModuleBase<PlayerDataModule>.Instance.StoreDiamond.ToString();
    }
}
