/*
 * Builds a root with three children and FlAppSelection, then checks after each 0.02 s frame that
 * exactly one child is active as OnBackward and OnForward messages move the index.
 */
using UnityEngine;
using Xunit;

// A first-commit MonoBehaviour driven through the engine stand-in's frame loop.
public class EngineFrameTests
{
	[Fact]
	public void SelectionShowsOneChildAtATimeAndWrapsBothWays()
	{
		Engine.Reset();
		FlAppSelection selection = null;
		GameObject[] children = new GameObject[3];
		Engine.LoadScene(() =>
		{
			GameObject root = new GameObject("Selection");
			for (int i = 0; i < 3; i++)
			{
				children[i] = new GameObject("Child" + i);
				children[i].transform.parent = root.transform;
			}
			selection = root.AddComponent<FlAppSelection>();
			selection.objects = children;
		});
		Engine.Frame(0.02f);
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(children, c => c.activeSelf));

		// From index 0, a step backward wraps round to the last child, index 2.
		selection.SendMessage("OnBackward");
		Engine.Frame(0.02f);
		Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(children, c => c.activeSelf));

		// Two steps forward from index 2 go 2 to 0 to 1, so only the middle child ends up active.
		selection.SendMessage("OnForward");
		selection.SendMessage("OnForward");
		Engine.Frame(0.02f);
		Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(children, c => c.activeSelf));
	}
}
