/*
 * Builds cloud bundles as JSON that carry movie (LoadMMTFromWWW) or video (LoadVideoFromWWW)
 * loaders. Each bundle goes either through the full recognize, track and tap flow or is
 * instantiated directly and sent OnBundleDownloaded. Media written under Content/movies by serve
 * is expected to be downloaded, while files written into the streaming or persistent folder
 * beforehand are expected to be used without a download. Marker loss and return come from host
 * track commands or broadcast OnMarkerLost and OnMarkerFound messages. Download attempts are
 * counted from log lines, and step sleeps between frames so downloads can finish in real time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Movie (LoadMMTFromWWW) and video (LoadVideoFromWWW) content of a cloud bundle: media from the
// package, the cache or the content server, shown and played while the marker is seen.
public class MediaTests
{
	/// <summary>
	/// Base url given to every media loader in these tests; serve writes the files the tests expect
	/// to download.
	/// </summary>
	const string Url = "http://media.cdn.example/movies";

	// A movie with audio carries a clip-less AudioSource; one without has none. The media sits on
	// a child, or on the bundle's root.
	static string movieJson(bool audio, string extra, bool root = false)
	{
		// The AudioSource is added only when audio is on, before the movie texture and loader;
		// extra is spliced into the loader's object, so it has to begin with a comma.
		string media = "{'type':'UnityEngine.MeshRenderer'}," + (audio ? "{'type':'UnityEngine.AudioSource'}," : "") + "{'type':'MMT.MobileMovieTexture'},"
			+ "{'type':'LoadMMTFromWWW','url':'" + Url + "','file':'clip.mp4','useAudio':" + (audio ? "true" : "false") + ",'aFile':'clip.ogg','parentObject':''" + extra + "}";
		// Single quotes are turned into double quotes at the end so the JSON can be written
		// without escapes.
		return ("{'name':'Movie','position':[1,2,3],'scale':[2,2,2],'components':[{'type':'CloudBundle'}"
			+ (root ? "," + media + "]}" : "],'children':[{'name':'Screen','components':[" + media + "]}]}")).Replace('\'', '"');
	}

	/// <summary>
	/// The loader's video field is the path Screen/video, the child carrying VideoPlaybackBehaviour
	/// and its own MeshRenderer; extra follows the same comma rule as in movieJson.
	/// </summary>
	static string videoJson(string extra)
	{
		return ("{'name':'Video','position':[1,2,3],'scale':[2,2,2],'components':[{'type':'CloudBundle'}],'children':[{'name':'Screen','components':["
			+ "{'type':'UnityEngine.MeshRenderer'},{'type':'LoadVideoFromWWW','url':'" + Url + "','file':'video.mp4','video':'Screen/video','parentObject':''" + extra + "}],"
			+ "'children':[{'name':'video','components':[{'type':'VideoPlaybackBehaviour'},{'type':'UnityEngine.MeshRenderer'}]}]}]}").Replace('\'', '"');
	}

	static void serve(World world, string file, string text)
	{
		// Creates Content/movies if needed; tests that leave a file unserved expect its download
		// to end in a 404.
		Directory.CreateDirectory(Path.Combine(world.Content, "movies"));
		File.WriteAllText(Path.Combine(world.Content, "movies", file), text);
	}

	// The cloud flow as a user runs it: recognized, tracked, download button tapped.
	static GameObject cloud(World world, string name, string json)
	{
		// bundleVersions.json lists the bundle name at version 1 and b.json holds the bundle; the
		// metadata in the recognize command ends in b.json.
		File.WriteAllText(Path.Combine(world.Content, "bundleVersions.json"), "{\"" + name + "\": 1}");
		Directory.CreateDirectory(Path.Combine(world.Content, "v_2_6"));
		File.WriteAllText(Path.Combine(world.Content, "v_2_6", "b.json"), json);
		world.Main();
		Host.Execute("recognize " + name + " Android:01234567890123456789012345b.json;");
		world.Frames(2);
		Host.Execute("track imageTarget0 found");
		world.Frames(2);
		// 400,240 is the centre of the 800x480 screen; step then runs frames until an object with
		// the bundle's name exists.
		Host.Execute("tap 400 240");
		step(() => World.Get(name) != null);
		return World.Get(name);
	}

	// The bundle placed as MXFlAppAPI does once downloaded: instantiated and told OnBundleDownloaded.
	static GameObject place(World world, string json)
	{
		world.Main();
		string f = Path.Combine(world.Content, "b.json");
		File.WriteAllText(f, json);
		// No frames run while the loop sleeps on the file url until the WWW reports done.
		WWW www = new WWW("file://" + f);
		while (!www.isDone) Thread.Sleep(5);
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(www.assetBundle.mainAsset);
		// DontRequireReceiver lets objects without a handler skip the message instead of logging
		// an error.
		go.BroadcastMessage("OnBundleDownloaded", SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// Runs single frames until the condition holds.
	static void step(Func<bool> condition)
	{
		// The bound is ten real seconds, not game time; the 5 ms sleep before each 0.02 s frame
		// gives background downloads time to progress.
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!condition())
		{
			Assert.True(DateTime.Now < end, "condition not reached");
			Thread.Sleep(5);
			Engine.Frame(0.02f);
		}
	}

	/// <summary>
	/// Counts lines that contain the text anywhere, so one prefix matches every such line whatever
	/// follows it.
	/// </summary>
	static int count(string text) { lock (Debug.lines) return Debug.lines.Count(l => l.Contains(text)); }

	/// <summary>
	/// The wait circle counts as shown only when both the waitForDownloading renderer and the
	/// AnimateWaitCircle script are enabled.
	/// </summary>
	static bool circleShown() { return World.Get("waitForDownloading").GetComponent<MeshRenderer>().enabled && World.Get("waitCircle").GetComponent<AnimateWaitCircle>().enabled; }

	/// <summary>
	/// GetComponentInChildren searches the object itself too, so this helper works whether the
	/// media sits on the root or on the Screen child.
	/// </summary>
	static T on<T>(GameObject go) where T : Component { return go.GetComponentInChildren<T>(); }

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MovieAndAudioAreDownloadedThroughTheCloudBundleAndFollowTheMarker(bool root)
	{
		using (World world = new World())
		{
			serve(world, "clip.mp4", "MOVIE");
			serve(world, "clip.ogg", "AUDIO");
			GameObject movie = cloud(world, "Movie", movieJson(true, "", root));
			MMT.MobileMovieTexture mmt = on<MMT.MobileMovieTexture>(movie);
			AudioSource audio = on<AudioSource>(movie);
			// IsPlaying is checked only after one more frame once the texture is enabled and the
			// audio plays.
			step(() => mmt.enabled && audio.isPlaying);
			Engine.Frame(0.02f);
			Assert.True(mmt.IsPlaying);

			// The downloaded movie lands in the persistent folder and is passed to the texture as
			// an absolute path; the audio clip takes its file's name.
			Assert.Equal(Path.Combine(world.Persistent, "clip.mp4"), mmt.Path);
			Assert.True(mmt.AbsolutePath);
			Assert.Equal("MOVIE", File.ReadAllText(mmt.Path));
			Assert.Equal("AUDIO", File.ReadAllText(Path.Combine(world.Persistent, "clip.ogg")));
			Assert.Equal("clip.ogg", audio.clip.name);
			Assert.True(on<MeshRenderer>(movie).enabled);
			Assert.False(circleShown());

			// Losing the marker stops movie and audio with the circle hidden; finding it again
			// resumes both with no frame in between, and only one video download ever started.
			Host.Execute("track imageTarget0 lost");
			Assert.False(mmt.IsPlaying || audio.isPlaying || circleShown());
			Host.Execute("track imageTarget0 found");
			Assert.True(mmt.IsPlaying && audio.isPlaying);
			Assert.Equal(1, count("START VIDEO DOWNLOAD"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MovieAndAudioFromThePackageOrTheCacheAreUsedWithoutDownload(bool packaged)
	{
		using (World world = new World())
		{
			string folder = packaged ? world.Streaming : world.Persistent;
			File.WriteAllText(Path.Combine(folder, "clip.mp4"), "MOVIE");
			File.WriteAllText(Path.Combine(folder, "clip.ogg"), "AUDIO");
			GameObject movie = place(world, movieJson(true, ""));
			AudioSource audio = on<AudioSource>(movie);
			step(() => audio.isPlaying);

			Assert.Equal(Path.Combine(folder, "clip.mp4"), on<MMT.MobileMovieTexture>(movie).Path);
			Assert.True(on<MMT.MobileMovieTexture>(movie).enabled && on<MeshRenderer>(movie).enabled);
			// Local audio is still loaded through a file url, so an audio download line appears
			// while no video download line does.
			Assert.Equal("AUDIO", System.Text.Encoding.UTF8.GetString(audio.clip.data));
			Assert.True(World.Logged("START AUDIO DOWNLOAD file://"));
			Assert.False(World.Logged("START VIDEO DOWNLOAD"));
			// A packaged movie is not copied into the persistent folder; in the cached case the
			// test wrote the file there itself.
			Assert.Equal(!packaged, File.Exists(Path.Combine(world.Persistent, "clip.mp4")));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void AMovieWhoseAudioSourceGetsNoAudioPlaysWithoutIt()
	{
		using (World world = new World())
		{
			File.WriteAllText(Path.Combine(world.Persistent, "clip.mp4"), "MOVIE");
			// The AudioSource stays, but useAudio is switched off in the JSON; the movie must
			// still show with no audio.
			GameObject movie = place(world, movieJson(true, "").Replace("\"useAudio\":true", "\"useAudio\":false"));
			world.Frames(2);
			Assert.True(on<MMT.MobileMovieTexture>(movie).enabled && on<MeshRenderer>(movie).enabled);
			Assert.Empty(Engine.exceptions);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DeleteDownloadsTheCachedOrPackagedMovieAgainOncePerRun(bool packaged)
	{
		using (World world = new World())
		{
			// The stale OLD copy sits in the streaming or persistent folder; delete makes the
			// loader fetch NEW anyway.
			File.WriteAllText(Path.Combine(packaged ? world.Streaming : world.Persistent, "clip.mp4"), "OLD");
			serve(world, "clip.mp4", "NEW");
			GameObject movie = place(world, movieJson(false, ",'delete':true"));
			step(() => on<MMT.MobileMovieTexture>(movie).enabled);
			Assert.Equal("NEW", File.ReadAllText(on<MMT.MobileMovieTexture>(movie).Path));

			// A lost and found cycle in the same run must not download again, so there is one
			// START VIDEO DOWNLOAD in total.
			movie.BroadcastMessage("OnMarkerLost");
			movie.BroadcastMessage("OnMarkerFound");
			world.Frames(5);
			Assert.Equal("NEW", File.ReadAllText(on<MMT.MobileMovieTexture>(movie).Path));
			Assert.Equal(1, count("START VIDEO DOWNLOAD"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void MissingMovieShowsNothingAndTheNextSightingTriesAgainWithTheWaitCircle()
	{
		using (World world = new World())
		{
			GameObject movie = place(world, movieJson(false, ""));
			// With nothing served the download ends in a 404, and neither the texture nor the
			// renderer is enabled.
			step(() => World.Logged("VIDEO DOWNLOAD ERROR: 404"));
			world.Frames(5);
			Assert.Equal(1, count("START VIDEO DOWNLOAD"));
			Assert.False(on<MMT.MobileMovieTexture>(movie).enabled || on<MeshRenderer>(movie).enabled);

			// Once the file is served, a lost and found cycle starts a second download with the
			// wait circle on, and the circle hides when the movie shows.
			serve(world, "clip.mp4", "MOVIE");
			movie.BroadcastMessage("OnMarkerLost");
			movie.BroadcastMessage("OnMarkerFound");
			step(() => count("START VIDEO DOWNLOAD") == 2);
			Assert.True(circleShown());
			step(() => on<MMT.MobileMovieTexture>(movie).enabled);
			Assert.True(on<MeshRenderer>(movie).enabled);
			Assert.False(circleShown());
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void AMovieDownloadCutByTheLostMarkerRunsAgainOnTheNextSighting()
	{
		using (World world = new World())
		{
			// A proxy that takes the request and never answers.
			TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
			silent.Start();
			try
			{
				// Port 0 gave the listener a free port; routing HTTP through it leaves the request
				// hanging until the marker loss aborts it.
				Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
				GameObject movie = place(world, movieJson(false, ""));
				step(() => World.Logged("START VIDEO DOWNLOAD"));
				movie.BroadcastMessage("OnMarkerLost");
				step(() => World.Logged("VIDEO DOWNLOAD ABORTED!"));

				// With the proxy pointed at world.Cdn.Url the next attempt reaches the served
				// file; two start lines show the cut download was tried again.
				Environment.SetEnvironmentVariable("HTTP_PROXY", world.Cdn.Url);
				serve(world, "clip.mp4", "MOVIE");
				movie.BroadcastMessage("OnMarkerFound");
				step(() => on<MMT.MobileMovieTexture>(movie).enabled);
				Assert.Equal(2, count("START VIDEO DOWNLOAD"));
				Assert.Empty(Engine.exceptions);
			}
			finally { silent.Stop(); }
		}
	}

	[Fact]
	public void VideoIsDownloadedThroughTheCloudBundleWithTheWaitCircleAndFollowsTheMarker()
	{
		using (World world = new World())
		{
			serve(world, "video.mp4", "VIDEO");
			GameObject video = cloud(world, "Video", videoJson(""));
			VideoPlaybackBehaviour player = on<VideoPlaybackBehaviour>(video);
			// The circle has to be shown once the loader logs Download 0.
			step(() => World.Logged("-->LoadVideoFromWWW:Download 0"));
			Assert.True(circleShown());
			// m_path stays empty until the video is ready, so a non-empty path marks completion.
			step(() => player.m_path != "");

			Assert.Equal(Path.Combine(world.Persistent, "video.mp4"), player.m_path);
			Assert.Equal("VIDEO", File.ReadAllText(player.m_path));
			Assert.True(player.enabled && World.Get("Screen").GetComponent<MeshRenderer>().enabled);
			// The cloud flow parents the bundle to the tracked imageTarget0.
			Assert.Same(World.Get("imageTarget0").transform, video.transform.parent);
			Assert.False(circleShown());

			// Loss disables the player and hides the circle; when the marker is found again the
			// player is enabled and playing without a second download.
			Host.Execute("track imageTarget0 lost");
			world.Frames(2);
			Assert.False(player.enabled || circleShown());
			Host.Execute("track imageTarget0 found");
			world.Frames(2);
			Assert.True(player.enabled);
			Assert.Equal(VideoPlayerHelper.MediaState.PLAYING, player.CurrentState);
			Assert.Equal(1, count("-->LoadVideoFromWWW:Download 0"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void VideoFromThePackageOrTheCacheIsPlacedUnderItsTargetWithoutDownload(bool packaged)
	{
		using (World world = new World())
		{
			string folder = packaged ? world.Streaming : world.Persistent;
			File.WriteAllText(Path.Combine(folder, "video.mp4"), "VIDEO");
			GameObject video = place(world, videoJson(""));
			LoadVideoFromWWW load = on<LoadVideoFromWWW>(video);
			// The target and its local pose are set before any frame runs; once the video is ready
			// the loader must parent it there with that position, scale and rotation.
			Transform target = new GameObject("imageTarget0").transform;
			load.targetParent = target;
			load.targetPos = new Vector3(1, 2, 3);
			load.targetScale = new Vector3(2, 2, 2);
			load.targetRot = Quaternion.Euler(0, 90, 0);
			world.Frames(2);

			// A packaged video is given by its bare file name, a cached one by its full persistent
			// path.
			Assert.Equal(packaged ? "video.mp4" : Path.Combine(folder, "video.mp4"), on<VideoPlaybackBehaviour>(video).m_path);
			Assert.True(on<VideoPlaybackBehaviour>(video).enabled && on<MeshRenderer>(video).enabled);
			Assert.Same(target, video.transform.parent);
			Assert.True(video.transform.localPosition == new Vector3(1, 2, 3) && video.transform.localScale == new Vector3(2, 2, 2));
			Assert.True(video.transform.localRotation == Quaternion.Euler(0, 90, 0));
			Assert.False(World.Logged("-->LoadVideoFromWWW:Download 0"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DeleteDownloadsTheCachedOrPackagedVideoAgainOncePerRun(bool packaged)
	{
		using (World world = new World())
		{
			File.WriteAllText(Path.Combine(packaged ? world.Streaming : world.Persistent, "video.mp4"), "OLD");
			serve(world, "video.mp4", "NEW");
			GameObject video = place(world, videoJson(",'delete':true"));
			VideoPlaybackBehaviour player = on<VideoPlaybackBehaviour>(video);
			step(() => player.m_path != "");
			// The loader fetched NEW despite the OLD copy, and the lost and found cycle below must
			// not fetch it again.
			Assert.Equal("NEW", File.ReadAllText(player.m_path));

			video.BroadcastMessage("OnMarkerLost");
			video.BroadcastMessage("OnMarkerFound");
			world.Frames(5);
			Assert.Equal("NEW", File.ReadAllText(player.m_path));
			Assert.Equal(1, count("-->LoadVideoFromWWW:Download 0"));
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void MissingVideoShowsNothingAndTheNextSightingTriesAgain()
	{
		using (World world = new World())
		{
			GameObject video = place(world, videoJson(""));
			// With nothing served, Download 1 follows the single Download 0, leaving m_path empty
			// and the renderer off.
			step(() => World.Logged("-->LoadVideoFromWWW:Download 1"));
			world.Frames(5);
			Assert.Equal(1, count("-->LoadVideoFromWWW:Download 0"));
			Assert.Equal("", on<VideoPlaybackBehaviour>(video).m_path);
			Assert.False(on<MeshRenderer>(video).enabled);

			serve(world, "video.mp4", "VIDEO");
			video.BroadcastMessage("OnMarkerLost");
			// The circle stays hidden on marker loss.
			Assert.False(circleShown());
			video.BroadcastMessage("OnMarkerFound");
			// After the file is served, the next sighting starts a second Download 0 and the
			// screen shows once the path is set.
			step(() => on<VideoPlaybackBehaviour>(video).m_path != "");
			Assert.Equal(2, count("-->LoadVideoFromWWW:Download 0"));
			Assert.True(on<MeshRenderer>(video).enabled);
			Assert.Empty(Engine.exceptions);
		}
	}

	[Fact]
	public void AVideoThatBecameReadyWhileTheMarkerWasLostShowsOnTheNextSighting()
	{
		using (World world = new World())
		{
			serve(world, "video.mp4", "VIDEO");
			GameObject video = place(world, videoJson(""));
			step(() => World.Logged("-->LoadVideoFromWWW:Download 0"));
			// The marker is lost after Download 0 and before Download 1; on the next OnMarkerFound
			// the renderer and player are enabled with no frame in between.
			video.BroadcastMessage("OnMarkerLost");
			step(() => World.Logged("-->LoadVideoFromWWW:Download 1"));
			video.BroadcastMessage("OnMarkerFound");
			Assert.True(on<MeshRenderer>(video).enabled && on<VideoPlaybackBehaviour>(video).enabled);
			Assert.Empty(Engine.exceptions);
		}
	}
}
