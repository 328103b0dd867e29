using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Vuforia;
using Xunit;

// The start: splash screen and the connection watch, through the host example's scenes.
public class StartTests
{
	[Fact]
	public void SplashLoadsTheMainSceneAfterItsDelayAndNotBefore()
	{
		using (World world = new World())
		{
			world.Frames(9, 0.1f);
			Assert.NotNull(World.Get("SplashScreen"));
			Assert.Null(World.Get("FlAppAPI"));
			world.Frames(2, 0.1f);
			Assert.Null(World.Get("SplashScreen"));
			Assert.True(World.Get("FlAppAPI").activeInHierarchy);
		}
	}

	[Fact]
	public void ConnectionWatchShowsTheNetworkPanelOfflineAndEnablesRecognitionOnline()
	{
		using (World world = new World())
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int closed = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + closed);
			world.Main();
			CloudRecoBehaviour reco = World.Get("CloudRecognition").GetComponent<CloudRecoBehaviour>();
			world.Until(() => !reco.enabled);
			Assert.True(World.Get("NetworkInfoPanel").activeSelf);

			Environment.SetEnvironmentVariable("HTTP_PROXY", world.Cdn.Url);
			world.Until(() => reco.enabled, 15);
			Assert.True(World.Logged("Can't get web request from url: http://www.google.com/"));
		}
	}
}
