/*
 * Drives the example's main scene through cloud recognition of a target and the download of its
 * content bundle, and checks what the scene shows, logs and stores. Serve writes a version file
 * and, unless told not to, a bundle description into the world's content folder before the main
 * scene loads. Sight then feeds the host a recognition result, two frames, a tracking event and,
 * if asked, a tap at the button's position, and each test waits with world.Until for the outcome.
 * Most tests also check that the engine recorded no exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Vuforia;
using Xunit;

// Counts the messages that a downloaded bundle receives.
public class BundleProbe : MonoBehaviour
{
	/// <summary>
	/// Each counter goes up once per OnBundleDownloaded or OnMarkerFound message. The tests expect
	/// 1 of each after the first download and markerFound at 2 once the target is found again.
	/// </summary>
	public int downloaded, markerFound;
	void OnBundleDownloaded() { downloaded++; }
	void OnMarkerFound() { markerFound++; }
}

// Cloud recognition and the cloud content download, through the host example's scene and the
// content server stand-in.
public class CloudDownloadTests
{
	/// <summary>
	/// Passed unchanged as the metadata of every recognition that should offer a download; the test
	/// on missing metadata leaves it off.
	/// </summary>
	const string Meta = "Android:01234567890123456789012345castle.json;";

	/// <summary>
	/// Overwrites the server's version file so that Castle is listed at the given version. Raising
	/// it above the version stored in PlayerPrefs makes the app offer the download again, as the
	/// restart test shows.
	/// </summary>
	static void Versions(World world, int version) { File.WriteAllText(Path.Combine(world.Content, "bundleVersions.json"), "{\"Castle\": " + version + "}"); }

	/// <summary>
	/// With bundle false the versioned folder exists but the description file does not, which is
	/// how the missing-bundle test gets its failure.
	/// </summary>
	static World Serve(World world, bool bundle = true)
	{
		Versions(world, 1);
		Directory.CreateDirectory(Path.Combine(world.Content, "v_2_6"));
		// The description sets a local position, rotation and scale and three components, which
		// the first download test reads back from the placed object.
		if (bundle) File.WriteAllText(Path.Combine(world.Content, "v_2_6", "castle.json"),
			"{\"name\":\"Castle\",\"position\":[0,5,0],\"rotation\":[0,90,0],\"scale\":[2,2,2],"
			+ "\"components\":[{\"type\":\"CloudBundle\"},{\"type\":\"UnityEngine.MeshRenderer\"},{\"type\":\"BundleProbe\"}]}");
		return world.Main();
	}

	/// <summary>
	/// A name World.Get does not find makes this throw a NullReferenceException rather than fail an
	/// assert.
	/// </summary>
	static T Of<T>(string name) where T : Component { return World.Get(name).GetComponent<T>(); }
	/// <summary>
	/// An object counts as shown when its MeshRenderer is enabled; whether it is active is not
	/// looked at.
	/// </summary>
	static bool Shown(string name) { return Of<MeshRenderer>(name).enabled; }
	static CloudRecoBehaviour Reco { get { return Of<CloudRecoBehaviour>("CloudRecognition"); } }
	/// <summary>
	/// Counts every log line that contains the text, so a message logged twice counts twice; the
	/// read is done under the lock on Debug.lines.
	/// </summary>
	static int Count(string text) { lock (Debug.lines) return Debug.lines.Count(l => l.Contains(text)); }

	// Recognizes and tracks the target as imageTarget<n>; taps the button when offered.
	static void Sight(World world, string target, int n, bool tap)
	{
		// The two frames give the scene time to create imageTarget<n> from the result before the
		// host reports it tracked. The tap comes after the found event, which is when the first
		// download test sees the button appear.
		Host.Execute("recognize " + target + " " + Meta);
		world.Frames(2);
		Host.Execute("track imageTarget" + n + " found");
		if (tap) Host.Execute("tap 400 240");
	}

	static void Download(World world)
	{
		// A full first download on imageTarget0; it returns once an object named Castle exists,
		// the starting point of the later tests.
		Sight(world, "Castle", 0, true);
		world.Until(() => World.Get("Castle") != null);
	}

	[Fact]
	public void AccessKeysAreTheTestKeysOnlyWithTestOnAndReleaseOff()
	{
		using (World world = new World())
		{
			// With the main scene's own settings the release keys are the ones in use.
			world.Main();
			Assert.Equal("release-access-key", Reco.AccessKey);
			Assert.Equal("release-secret-key", Reco.SecretKey);
			Func<bool, bool, string> keys = (test, release) =>
			{
				GameObject go = new GameObject("Keys");
				// Kept inactive until flags and keys are set, so the components' enable-time code
				// sees the final values.
				go.SetActive(false);
				CloudRecoBehaviour reco = go.AddComponent<CloudRecoBehaviour>();
				CloudRecoAccessKeys k = go.AddComponent<CloudRecoAccessKeys>();
				k.activateTestDatabase = test;
				k.activateReleaseDatabase = release;
				k.accessKeyTest = "t"; k.secretKeyTest = "ts"; k.accessKeyRelease = "r"; k.secretKeyRelease = "rs";
				go.SetActive(true);
				return reco.AccessKey + "/" + reco.SecretKey;
			};
			// Test keys win only with test on and release off; both other cases fall back to the
			// release keys.
			Assert.Equal("t/ts", keys(true, false));
			Assert.Equal("r/rs", keys(true, true));
			Assert.Equal("r/rs", keys(false, false));
		}
	}

	[Fact]
	public void FirstSightingOffersTheButtonAndATapPlacesTheDownloadedContentOnTheTarget()
	{
		using (World world = Serve(new World()))
		{
			// Recognition alone, before any tracking, makes imageTarget0 with the image target
			// name, the cloud event handler and the marker handler.
			Host.Execute("recognize Castle " + Meta);
			world.Frames(2);
			GameObject target = World.Get("imageTarget0");
			Assert.Equal("Castle", target.GetComponent<ImageTargetBehaviour>().TrackableName);
			Assert.NotNull(target.GetComponent<CloudRecoTrackableEventHandler>());
			Assert.Equal("Castle", target.GetComponent<LumosMarkerHandler>().eventName);

			// Once tracked, the button is visible with its collider on, and cloud recognition is
			// turned off.
			Host.Execute("track imageTarget0 found");
			Assert.True(Shown("downloadContentButton") && Of<BoxCollider>("downloadContentButton").enabled);
			Assert.False(Reco.CloudRecoEnabled);
			// After thirty frames the banner, download marker and tutorial symbols are fully
			// transparent.
			world.Frames(30);
			foreach (string symbol in new[] { "ALRAVIKBanner", "DownloadMarker", "TutorialSymbol" })
				Assert.Equal(0f, Of<UISprite>(symbol).color.a);

			// A tap away from the button starts no download, as the zero count of the load log
			// line shows.
			Host.Execute("tap 10 10");
			world.Frames(2);
			Assert.Equal(0, Count("MXFlAppAPI::loadCloudBundle()"));
			// Tapping the button swaps it for the wait circle until the bundle arrives.
			Host.Execute("tap 400 240");
			world.Until(() => Shown("waitCircle"));
			Assert.True(Of<AnimateWaitCircle>("waitCircle").enabled);
			Assert.False(Shown("downloadContentButton"));
			world.Until(() => World.Get("Castle") != null);

			// The content sits under the target with the position, scale and Y rotation from the
			// description written by Serve, and its url points into the versioned folder.
			GameObject castle = World.Get("Castle");
			Assert.Same(target.transform, castle.transform.parent);
			Assert.Equal(new Vector3(0, 5, 0), castle.transform.localPosition);
			Assert.Equal(new Vector3(2, 2, 2), castle.transform.localScale);
			Assert.Equal(90f, castle.transform.localRotation.eulerAngles.y, 3);
			Assert.Equal("Castle", castle.GetComponent<CloudBundle>().bundleName);
			Assert.Equal("http://bundles.cdn.example/v_2_6/castle.json", castle.GetComponent<CloudBundle>().url);
			Assert.Equal(1, castle.GetComponent<BundleProbe>().downloaded);
			Assert.Equal(1, castle.GetComponent<BundleProbe>().markerFound);
			// The downloaded version is kept in PlayerPrefs under the bundle name; the restart
			// test depends on it.
			Assert.Equal(1, PlayerPrefs.GetInt("Castle", -1));
			Assert.False(Shown("waitCircle") || Shown("waitForDownloading"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void LosingTheTargetHidesTheContentAndFindingItAgainShowsIt()
	{
		using (World world = Serve(new World()))
		{
			Download(world);
			MeshRenderer content = Of<MeshRenderer>("Castle");
			// After the loss and 30 frames the content is hidden, recognition is back on and the
			// symbols are fully opaque again.
			Host.Execute("track imageTarget0 lost");
			world.Frames(30);
			Assert.False(content.enabled);
			Assert.True(Reco.CloudRecoEnabled);
			foreach (string symbol in new[] { "ALRAVIKBanner", "DownloadMarker", "TutorialSymbol" })
				Assert.Equal(1f, Of<UISprite>(symbol).color.a);

			// The asserts follow the found command with no frames run by the test, and markerFound
			// reaches 2.
			Host.Execute("track imageTarget0 found");
			Assert.True(content.enabled);
			Assert.False(Reco.CloudRecoEnabled);
			Assert.Equal(2, Of<BundleProbe>("Castle").markerFound);
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void ASecondTargetWithTheSameBundleReusesTheLoadedObject()
	{
		using (World world = Serve(new World()))
		{
			Download(world);
			Host.Execute("track imageTarget0 lost");
			// The second target carries the same metadata and is not tapped. The existing Castle
			// object moves under imageTarget1 instead of a second CloudBundle being made, and the
			// new-version message is logged only once.
			Sight(world, "Castle2", 1, false);
			world.Frames(5);
			Assert.Same(World.Get("imageTarget1").transform, World.Get("Castle").transform.parent);
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(CloudBundle)));
			Assert.True(Of<MeshRenderer>("Castle").enabled);
			Assert.False(Shown("downloadContentButton"));
			Assert.Equal(1, Count("Found new version!"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void ACachedVersionLoadsWithoutTheButtonAfterARestartAndANewerOneOffersIt()
	{
		using (World world = Serve(new World()))
		{
			Download(world);
			// The restart keeps the persistent and streaming folders; with the server still at
			// version 1 the content loads on recognition alone, without the button.
			Engine.Quit();
			Host.Start(world.Persistent, world.Streaming);
			world.Main();
			Host.Execute("recognize Castle " + Meta);
			world.Until(() => World.Get("Castle") != null);
			Host.Execute("track imageTarget0 found");
			Assert.True(Of<MeshRenderer>("Castle").enabled);
			Assert.False(Shown("downloadContentButton") || Of<FlApp3DButtonDownloadBundle>("downloadContentButton").enabled);
			Assert.True(World.Logged("Found bundle in local cache"));
			Assert.Empty(Engine.exceptions);

			// Raising the server version to 2 makes the cached copy stale. After recognition the
			// app logs the new version and offers the button, no Castle exists until the tap, and
			// afterwards version 2 is stored.
			Engine.Quit();
			Versions(world, 2);
			Host.Start(world.Persistent, world.Streaming);
			world.Main();
			Host.Execute("recognize Castle " + Meta);
			world.Until(() => World.Logged("Found version 2"));
			world.Frames(2);
			Host.Execute("track imageTarget0 found");
			Assert.True(Shown("downloadContentButton"));
			Assert.Null(World.Get("Castle"));
			Host.Execute("tap 400 240");
			world.Until(() => World.Get("Castle") != null);
			Assert.Equal(2, PlayerPrefs.GetInt("Castle", -1));
		}
	}

	// A proxy that answers the first request with the body and leaves every later one waiting.
	static TcpListener AnswerOnce(string body)
	{
		// Port 0 lets the system choose a free port, which the caller reads back from
		// LocalEndpoint.
		TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
		proxy.Start();
		// The thread accepts a single connection and never accepts again, so any later connection
		// waits unanswered until the listener stops. As a background thread it does not keep the
		// process alive.
		new Thread(() =>
		{
			using (TcpClient client = proxy.AcceptTcpClient())
			{
				StreamReader reader = new StreamReader(client.GetStream());
				// Reads header lines up to the empty line that ends the request head.
				while (reader.ReadLine().Length > 0) { }
				// Content-Length uses body.Length, which equals the byte count because the body is
				// ASCII; "{\"Castle\": 1}" gives 13.
				byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
				client.GetStream().Write(answer, 0, answer.Length);
			}
		}) { IsBackground = true }.Start();
		return proxy;
	}

	[Fact]
	public void MarkerLostDuringTheDownloadAbortsItWithANoticeAndALaterTapDownloadsAgain()
	{
		using (World world = Serve(new World()))
		{
			Sight(world, "Castle", 0, false);
			TcpListener proxy = AnswerOnce("{\"Castle\": 1}");
			try
			{
				// Through the proxy the version request is answered and the next request is left
				// waiting, so the download is still running when the target is lost.
				Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
				Host.Execute("tap 400 240");
				world.Until(() => Shown("waitCircle"));
				// Losing the marker mid-download replaces the wait circle with the notice in the
				// Text label.
				Host.Execute("track imageTarget0 lost");
				world.Frames(5);
				Assert.Equal("Inhalt konnte nicht heruntergeladen werden, der Marker ging verloren. Bitte erneut versuchen!", Of<UILabel>("Text").text);
				Assert.False(Shown("waitCircle") || Of<AnimateWaitCircle>("waitCircle").enabled);
				// Stopping the proxy ends the held request. The half second then shows that
				// nothing from the aborted download is applied later: no Castle object and none of
				// the counted log lines.
				proxy.Stop();
				Host.Run(0.5f);
				Assert.Equal(0, Count("parent) - 2.3"));
				Assert.Null(World.Get("Castle"));
				Assert.Empty(Engine.exceptions);

				Environment.SetEnvironmentVariable("HTTP_PROXY", world.Cdn.Url);
				Host.Execute("track imageTarget0 found");
				Host.Execute("tap 400 240");
				world.Until(() => World.Get("Castle") != null);
			}
			finally { proxy.Stop(); }
		}
	}

	[Fact]
	public void AMissingBundleShowsTheFailureNoticeAndBlocksTapsUntilTheTargetIsLost()
	{
		// Served without the bundle file, so the download fails.
		using (World world = Serve(new World(), false))
		{
			Sight(world, "Castle", 0, true);
			world.Until(() => Shown("downloadFailed"));
			Assert.Equal("Download Fehler", Of<UILabel>("Title").text);
			Assert.False(Shown("waitCircle"));
			Assert.Null(World.Get("Castle"));
			Assert.Empty(Engine.exceptions);

			// While the failure panel is up a tap starts no second load, so the count stays 1.
			// Losing the target hides the panel, and after finding it again a tap loads again.
			Host.Execute("tap 400 240");
			Assert.Equal(1, Count("MXFlAppAPI::loadCloudBundle()"));
			Host.Execute("track imageTarget0 lost");
			Assert.False(Shown("downloadFailed"));
			Host.Execute("track imageTarget0 found");
			Host.Execute("tap 400 240");
			Assert.Equal(2, Count("MXFlAppAPI::loadCloudBundle()"));
		}
	}

	[Fact]
	public void AResultWithoutMetadataMakesNoTargetAndEmptyMetadataOffersNoDownload()
	{
		using (World world = Serve(new World()))
		{
			// Calling the handler directly with a result that has no metadata only logs and makes
			// no target object.
			Of<CloudRecoEventHandler>("CloudRecognition").OnNewSearchResult(new TargetFinder.TargetSearchResult { TargetName = "Castle" });
			Assert.True(World.Logged("MetaData wasn't set"));
			Assert.Null(World.Get("imageTarget0"));

			// Recognizing without a metadata argument still makes and tracks a target, but the
			// button stays disabled and hidden and a tap loads nothing.
			Host.Execute("recognize Castle");
			world.Frames(2);
			Host.Execute("track imageTarget0 found");
			Assert.NotNull(World.Get("imageTarget0").GetComponent<CloudRecoTrackableEventHandler>());
			Assert.False(Of<FlApp3DButtonDownloadBundle>("downloadContentButton").enabled || Shown("downloadContentButton"));
			Host.Execute("tap 400 240");
			world.Frames(2);
			Assert.Equal(0, Count("loadCloudBundle"));
			Assert.Empty(Engine.exceptions);
		}
	}
}
