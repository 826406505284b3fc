/*
 * Shows the sprite from imageList whose index equals Number, and hides the sprite when Number is
 * outside the list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UISprite))]
public class NumberIcon : MonoBehaviour {

    public List<string> imageList = new List<string>();

    int mNumber;

    public int Number {
        get {
            return mNumber;
        }
        set {
            if( value == mNumber ) return;
            mNumber = value;
            UpdateSprite();
        }
    }

    UISprite sprite;

    void Awake() {
        sprite = GetComponent<UISprite>();
    }

    void UpdateSprite(){
        // With three names, Number 2 shows the third one, while Number 3 or -1 hides the sprite.
        if( mNumber >= 0 && mNumber < imageList.Count ){
            sprite.enabled = true;
            sprite.spriteName = imageList[mNumber];
        }else{
            sprite.enabled = false;
        }
    }

}
