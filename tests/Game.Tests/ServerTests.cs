/*
 * Runs the game against a GameServer on a local port, which the game gets through the GAME_SERVER
 * variable while each scene is built. Boot starts the server with the version it should report and
 * a levels folder for the case, can close it again so the port goes unanswered, and then builds
 * the Play; Dispose closes the server after each case. The cases check the version check at boot,
 * the challenge's list of server levels and the editor's publish. They read the game's console
 * output from Play.Log and the server's output from serverLog.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The game against the server stand-in, started here on a free local port: the version check at boot,
/// the challenge's level list, the editor's publish.</summary>
public class ServerTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each case gets its own empty levels folder.
	/// </summary>
	readonly string levels = Play.NewTemp("levels");
	readonly StringWriter serverLog = new StringWriter();
	GameServer server;

	/// <summary>A scene whose requests go to the stand-in answering this version (or to a port nobody answers on).</summary>
	Play Boot(string version, bool answering = true, bool editor = false, string workDir = null)
	{
		// Port 0 leaves the choice of port to the server, and the chosen port is read back through
		// Port.
		server = new GameServer(0, version, levels, serverLog);
		int port = server.Port;
		if (!answering)
		{
			// Closing the server right away keeps the port number while nothing answers on it.
			server.Dispose();
		}
		Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:" + port);
		try
		{
			return new Play(editor, workDir: workDir);
		}
		finally
		{
			// The variable is removed even when building the scene throws, so the address never
			// reaches a later Play.
			Environment.SetEnvironmentVariable("GAME_SERVER", null);
		}
	}

	public void Dispose()
	{
		server.Dispose();
	}

	[Fact]
	public void ANewerVersionShowsTheUpdateWindowWhoseButtonOpensTheStore()
	{
		using (Play p = Boot("1.5"))
		{
			p.Do("wait 1");
			Assert.True(Play.Active("WdwUpdateApp"));
			Assert.True(Play.Active("LogoScreen"));
			p.Do("click BtnUpdate");
			// Only the start of the URL is checked, and the log line shows that it was opened
			// through Application.OpenURL.
			Assert.StartsWith("https://play.google.com/store/apps/details?id=", Application.lastOpenedURL);
			Assert.Contains("[Application.OpenURL] https://play.google.com/", p.Log.ToString());
		}
	}

	[Fact]
	public void AVersionOfThreePartsShowsTheUpdateWindowWhichStaysPastTheTimeout()
	{
		using (Play p = Boot("1.0.1"))
		{
			p.Do("wait 1");
			Assert.True(Play.Active("WdwUpdateApp"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
			// Thirty more seconds pass and the update window still blocks the way to the main
			// menu.
			p.Do("wait 30");
			Assert.True(Play.Active("WdwUpdateApp"));
			Assert.False(Play.Active("MainMenus"));
		}
	}

	[Fact]
	public void TheSameVersionGoesOnToTheMainMenu()
	{
		using (Play p = Boot("1.0"))
		{
			p.Do("wait 7");
			// The server logged the version request that it answered with 200 and the same
			// version.
			Assert.Contains("version.txt -> 200 1.0", serverLog.ToString());
			Assert.False(Play.Active("LogoScreen"));
			Assert.True(Play.Active("MainMenus"));
			// The local-files message appears exactly once in the game's log.
			Assert.Single(Regex.Matches(p.Log.ToString(), "Using local files"));
		}
	}

	[Fact]
	public void NoAnswerReachesTheMainMenuAfterTheTimeout()
	{
		using (Play p = Boot("1.0", answering: false))
		{
			p.Do("wait 7");
			// The failed request is logged, yet the logo stays until the later wait lets the boot
			// go on.
			Assert.Contains("WWW Error: ", p.Log.ToString());
			Assert.True(Play.Active("LogoScreen"));
			p.Do("wait 20");
			Assert.False(Play.Active("LogoScreen"));
			Assert.True(Play.Active("MainMenus"));
		}
	}

	[Fact]
	public void TheChallengeLogsTheServersLevelsNewestFirst()
	{
		File.WriteAllBytes(Path.Combine(levels, "Older.bytes"), new byte[] { 1 });
		// Older's write time is set an hour back, so newest first means Newer and then Older.
		File.SetLastWriteTimeUtc(Path.Combine(levels, "Older.bytes"), DateTime.UtcNow.AddHours(-1));
		File.WriteAllBytes(Path.Combine(levels, "Newer.bytes"), new byte[] { 2 });
		using (Play p = Boot("1.0"))
		{
			p.Do("wait 7", "click BtnChallenge", "click BtnDebugServer", "wait 0.5");
			Assert.Contains("Server returned= Newer\nOlder", p.Log.ToString());
			Assert.False(Play.Active("ActivityIndicator"));
			Assert.Equal(0, EngineLoop.ExceptionCount);
		}
	}

	[Fact]
	public void PublishSendsTheLoadedLevelWhichTheServerKeepsUnderItsName()
	{
		using (Play p = Boot("1.0", editor: true))
		{
			// Selects and loads the tutorial level in the editor before publishing it.
			p.Do("click LevTutorial01", "click BtnLoad", "click OnBtnSaveLoad", "click BtnPublish", "wait 0.5");
			Assert.Contains("Level upload completed - published LevTutorial01", p.Log.ToString());
			Assert.True(new FileInfo(Path.Combine(levels, "LevTutorial01.bytes")).Length > 0);
			Assert.False(Play.Active("ActivityIndicator"));
		}
	}

	[Fact]
	public void APublishTheServerRefusesIsLoggedAndTheIndicatorGoesOff()
	{
		using (Play p = Boot("1.0", editor: true))
		{
			// Publishing with no level loaded must log the server's 400 and write no file.
			p.Do("click BtnPublish", "wait 0.5");
			Assert.Contains("[Error] 400 Bad Request a level needs a name and its data", p.Log.ToString());
			Assert.False(Play.Active("ActivityIndicator"));
			Assert.Empty(Directory.GetFiles(levels));
		}
	}
}
