/*
 * Builds a clickable overlay for a comic page, with one overlay per sprite in Mask. Awake adds a
 * dimmed key sprite just above each mask, and adds a StagePrefab box at the mask's x and y whose
 * collider is sized from the mask's scale. A click is turned into the box's position in StageClick
 * and raised through OnClickStage. EnableMask and OpenAlphaMask use that same index to show or
 * hide the key and mask, or to fade the mask.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ComicController : MonoBehaviour
{
	/// <summary>
	/// Raised with the zero-based position of the clicked box in StageClick. Only boxes that had a
	/// BoxCollider were added there.
	/// </summary>
	public event System.Action<int> OnClickStage;

    public UIAtlas KeyAtlas;
    public string KeyName;
    public GameObject StagePrefab;
    public UISprite[] Mask;
    private List<UISprite> Key= new List<UISprite>();
    private List<GameObject> StageClick= new List<GameObject>();

    void Awake()
    {
        Debug.Log("Mask.Length = " + Mask.Length);
		
		for (int i = 0; i < Mask.Length; ++i) {

            if (gameObject == null)
            {
                Debug.Log("gameobject null");
            }
            if (KeyAtlas == null)
            {
                Debug.Log("KeyAtlas null");
            }

            UISprite sp = NGUITools.AddSprite(gameObject, KeyAtlas, KeyName);
            if (sp != null)
            {
                sp.MakePixelPerfect();
                // Halves every channel, alpha included. For example, white (1, 1, 1, 1) becomes
                // (0.5, 0.5, 0.5, 0.5).
                sp.color = new Color(sp.color.r / 2f, sp.color.g / 2f, sp.color.b / 2f, sp.color.a / 2f);
                // Same x and y as the mask, with z one unit lower, so the key is offset in depth
                // from its mask.
                sp.transform.localPosition = new Vector3(Mask[i].transform.localPosition.x, Mask[i].transform.localPosition.y, Mask[i].transform.localPosition.z - 1f);

                sp.name = "Key - " + (i + 1);

                Key.Add(sp);
            }
            else
            {
                Debug.Log("sprite null");
            }

			GameObject go = NGUITools.AddChild(gameObject, StagePrefab);

			if (go != null)
			{
				go.transform.localPosition = new Vector3(Mask[i].transform.localPosition.x, Mask[i].transform.localPosition.y,go.transform.localPosition.y);

				go.name = "Box - " + (i + 1);

				BoxCollider newSize = go.GetComponent<BoxCollider>();
				if (newSize != null)
				{
					// The collider's x and y follow the mask's local scale, and it keeps its own z
					// size.
					newSize.size = new Vector3(Mask[i].transform.localScale.x , Mask[i].transform.localScale.y , newSize.size.z );

					// Only boxes with a BoxCollider get the click handler and enter StageClick, so
					// their positions there count only those boxes.
					UIEventListener.Get(go).onClick += ClickStage;
					StageClick.Add(go);
				}
			}
		}
	}

	void ClickStage(GameObject btn)
	{
		// Linear search by reference, which stops at the first match.
		for (int i = 0; i < StageClick.Count; ++i) {
			if( StageClick[i].Equals(btn))
			{
				if(OnClickStage != null){
					OnClickStage(i);
				}
				break;
			}
		}

	}

	public void EnableMask(int index , bool open){

		// Indexes at or past Mask.Length are ignored.
		if (index >= Mask.Length) {
			return;
		}

		NGUITools.SetActive(Key[index].gameObject , open);
		NGUITools.SetActive(Mask[index].gameObject , open);
	}

	public void OpenAlphaMask(int index){
		
		if (index >= Mask.Length) {
			return;
		}
		
		NGUITools.SetActive(Key[index].gameObject , false );
		// Each call multiplies alpha by 0.75, so two calls leave 0.5625 of the original alpha.
		Mask[index].color = new Color (Mask[index].color.r, Mask[index].color.g, Mask[index].color.b, Mask[index].color.a * 0.75f);
	}

}
