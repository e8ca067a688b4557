// The start: builds the game's or the level editor's scene, as the engine would load it, and runs its frame loop
// on typed commands (see README.md).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string mode = args.Length > 0 ? args[0] : "game";
		if (mode != "game" && mode != "editor")
		{
			Console.Error.WriteLine("usage: host game|editor");
			return 2;
		}
		Shell shell = new Shell(mode == "editor" ? (Action)EditorScene.Build : GameScene.Build);
		shell.Run(Console.In);
		return 0;
	}
}
