/*
 * Two tests drive the app through World. The first steps frames of 0.1 s to time the splash
 * screen. The second points HTTP_PROXY at a closed loopback port so the connection checks fail,
 * then at a local proxy so they succeed. The proxy loop runs on a background task until its
 * listener stops.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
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
			// Nine frames total 0.9 s and eleven total 1.1 s, so the splash delay must fall
			// between the two.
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
			// Binding to port 0 and stopping at once yields a free port with no listener, so every
			// proxied request is refused.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int closed = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + closed);
			world.Main();
			CloudRecoBehaviour reco = World.Get("CloudRecognition").GetComponent<CloudRecoBehaviour>();
			world.Until(() => !reco.enabled);
			Assert.True(World.Get("NetworkInfoPanel").activeSelf);

			Assert.True(World.Logged("Can't get web request from url: http://www.google.com/"));

			// Online again with only the second address answering.
			TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			// AcceptTcpClient blocks, so the proxy loop runs on a pool task.
			Task.Run(() => answerAllButGoogleDe(proxy));
			Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
			world.Until(() => reco.enabled, 15);
			proxy.Stop();
		}
	}

	// A proxy that answers 502 for www.google.de and 200 for any other host.
	static void answerAllButGoogleDe(TcpListener proxy)
	{
		while (true)
		{
			TcpClient client;
			// Stopping the listener makes the accept throw, which ends the loop.
			try { client = proxy.AcceptTcpClient(); } catch (SocketException) { return; } catch (ObjectDisposedException) { return; }
			using (client)
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream);
				string request = reader.ReadLine() ?? "";
				// The headers are drained up to the blank line before answering, and any body is
				// ignored.
				while (!string.IsNullOrEmpty(reader.ReadLine())) { }
				byte[] answer = Encoding.ASCII.GetBytes((request.Contains("www.google.de") ? "HTTP/1.1 502 Bad Gateway" : "HTTP/1.1 200 OK") + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				stream.Write(answer, 0, answer.Length);
			}
		}
	}
}
