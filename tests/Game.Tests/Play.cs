using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A scene built by the start and driven by its commands, with its data in a temporary folder and its
/// console output kept.</summary>
public class Play : IDisposable
{
	public static readonly string Root = FindRoot();
	static readonly string temp = TempRoot();
	public readonly string DataPath;
	public readonly StringWriter Log = new StringWriter();
	public readonly Shell Shell;
	readonly TextWriter console = Console.Out;

	public Play(bool editor = false, string dataPath = null, bool isEditor = false, string workDir = null)
	{
		DataPath = dataPath ?? NewTemp("game");
		Directory.SetCurrentDirectory(workDir ?? Root);
		Console.SetOut(Log);
		Shell = new Shell(editor ? (Action)EditorScene.Build : GameScene.Build, Log, () =>
		{
			Application.persistentDataPath = DataPath;
			Application.temporaryCachePath = DataPath + "/";
			Application.isEditor = isEditor;
		});
	}

	/// <summary>Runs commands, one a line, as typed at the start.</summary>
	public Play Do(params string[] commands)
	{
		foreach (string c in commands)
		{
			Shell.Do(c);
		}
		return this;
	}

	public static GameObject Find(string name)
	{
		return Shell.Element(name);
	}

	public static string Text(string name)
	{
		return Find(name).GetComponent<Text>().text;
	}

	public static bool Active(string name)
	{
		try
		{
			Shell.Element(name);
			return true;
		}
		catch (ShellException)
		{
			return false;
		}
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}

	/// <summary>A new folder under the run's temporary folder, which goes when the run ends.</summary>
	public static string NewTemp(string name)
	{
		return Directory.CreateDirectory(Path.Combine(temp, name + Guid.NewGuid().ToString("N"))).FullName;
	}

	static string TempRoot()
	{
		string dir = Directory.CreateTempSubdirectory("game-tests").FullName;
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(dir, true);
		return dir;
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Game.sln")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}
}
