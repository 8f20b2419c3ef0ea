/*
 * Finds sprites by name through a name-to-index dictionary built from the serialized list on the
 * first lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CalviNor.Extensions.Linq;
using CalviNor.Extensions;

public class SpriteReference : MonoBehaviour {
	[SerializeField]
	protected List<Sprite> spriteList = new List<Sprite>();
	protected Dictionary<string, int> spriteDictionary; 

	public List<Sprite> SpriteList{
		get{
			return spriteList;
		}
	}

	private Dictionary<string, int> SpriteDictionary{
		get{
			if (spriteDictionary == null)
				GenerateSpriteDictionary();
			return spriteDictionary;
		}
	}

	public Sprite GetSpriteByName(string name){
		if(SpriteDictionary.ContainsKey(name))
			return spriteList[spriteDictionary[name]];
		return null;
	}


	public void GenerateSpriteDictionary(){
		if (spriteList != null) {
			spriteDictionary = new Dictionary<string, int> ();
			for (int i = 0; i < spriteList.Count; i++) {
                    
				if (spriteList [i] != null)
					spriteDictionary [spriteList [i].name] = i;
				else
					Debug.Log ("SpriteDictionary have null reference");
			}
		}
	}

	public void AddSprite(Sprite sprite){
		spriteList.Add (sprite);
	}

	public void SortList(){
		// Sorting changes the indexes, so a dictionary built earlier points at the wrong sprites
		// until it is regenerated.
		spriteList.Sort ((x, y) => string.Compare(x.name, y.name));
	}
}
