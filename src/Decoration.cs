/*
 * Holds a single decoration sprite chosen by sheet and index, and stores both indices so they can
 * be read back later; loading uses the "dec_" prefix with the names in textureFiles.
 */
using UnityEngine;

public class Decoration : MonoBehaviour {

	public static string[] textureFiles = new string[]{
		"hierbas"
	};
	
	void Start () {
	
	}

	void Update () {
	
	}

	public void SetTexture(int fileIndex, int spriteIndex)
	{
		object[] sprites = Resources.LoadAll("dec_"+textureFiles[fileIndex]);
		
		sprites = MyTools.CleanSpriteArray(sprites);

		// No range check: the index must exist in the cleaned sprite array.
		GetComponent<SpriteRenderer>().sprite = sprites[spriteIndex]  as Sprite;

		textureFileIndex = fileIndex;
		textureSpriteIndex = spriteIndex;
	}

	int textureFileIndex;

	public int GetTextureFileIndex()
	{
        return textureFileIndex;
	}

	int textureSpriteIndex;
	
	public int GetTextureSpriteIndex()
	{
        return textureSpriteIndex;
	}
}
