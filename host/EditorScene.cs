// The level editor's scene, built in code as the engine would load it (GEditor and its panels).
using UnityEngine;

public partial class EditorScene : SceneBuilder
{
	public static void Build()
	{
		Application.isEditor = true;
	}
}
