using UnityEngine;
using System.IO;

/// <summary>
/// Runtime counterpart of FileManager: loads levels/&lt;file&gt; from Resources, in the version 5
/// format FileManager saves, into GameLevelRuntime.
/// </summary>
public class FileManagerRuntime : MonoBehaviour
{
	/// <summary>
	/// PlayLevel has already destroyed the level; a respawn reloads over the level still loaded,
	/// so that one is cleared here first. The saved editor camera x is not read.
	/// </summary>
	public void LoadLevelRuntime(string file, bool respawn = false)
	{
		GameLevelRuntime level = GameLevelRuntime.self;
		if (respawn)
		{
			DeleteAllLevel();
		}

		BinaryReader br = new BinaryReader(new MemoryStream(Resources.Load<TextAsset>("levels/" + file).bytes));
		br.ReadInt32(); // version 5
		br.ReadString(); // level name

		int totalObjects = br.ReadInt32();
		for (int k = 0; k < totalObjects; k++)
		{
			level.Add(GameLevelRuntime.Editing.columns);
			level.columns[k].transform.position = new Vector3(br.ReadSingle(), br.ReadSingle(), 0);
			level.columns[k].GetComponent<Column>().SetTexture(br.ReadInt32(), br.ReadInt32());
			br.ReadBoolean(); //Out of uso
		}
		totalObjects = br.ReadInt32();
		for (int k = 0; k < totalObjects; k++)
		{
			level.Add(GameLevelRuntime.Editing.items);
			level.items[k].GetComponent<Item>().isBetweenColumns = br.ReadBoolean();
			level.items[k].GetComponent<Item>().positionInColumns = br.ReadInt32();
			level.items[k].transform.localPosition = new Vector3(0, br.ReadSingle(), 0);
			level.items[k].GetComponent<Item>().SetItemType((Item.Types)br.ReadInt32());
		}
		level.backgroundName = br.ReadString();
		level.levelSpeed = br.ReadSingle();
		br.Close();
		level.RepositionColumnsAndItems();
	}

	public void DeleteAllLevel()
	{
		GameLevelRuntime level = GameLevelRuntime.self;
		for (int k = 0; k < level.columnsLength; k++)
		{
			DestroyImmediate(level.columns[k]);
		}
		for (int k = 0; k < level.decorationsLength; k++)
		{
			Destroy(level.decorations[k]);
		}
		for (int k = 0; k < level.itemsLength; k++)
		{
			Destroy(level.items[k]);
		}

		level.columns = new GameObject[GEditor.maxColumns];
		level.columnsLength = 0;
		level.items = new GameObject[GEditor.maxItems];
		level.itemsLength = 0;
		level.decorations = new GameObject[GEditor.maxDecorations];
		level.decorationsLength = 0;

		foreach (Transform t in level.columnsContainer.transform)
		{
			Destroy(t.gameObject);
		}
		foreach (Transform t in level.itemsContainer.transform)
		{
			Destroy(t.gameObject);
		}
		foreach (Transform t in level.decorationsContainer.transform)
		{
			Destroy(t.gameObject);
		}
	}
}
