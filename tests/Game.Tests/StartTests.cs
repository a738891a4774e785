/*
 * Checks the launch sequence: after one second the logo animation is playing and visible with no
 * LoaderManager yet, and four seconds later the Loader scene is current with an active
 * LoaderManager.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void Start_plays_the_logo_then_reaches_the_Loader_scene()
		{
			using var app = new AppRun();
			app.Wait(1f);
			var logo = Host.Shell.Find("Logo");
			Assert.True(logo.GetComponent<Animation>().isPlaying);
			Assert.True(logo.GetComponent<UITexture>().alpha > 0.5f);
			Assert.Null(Object.FindObjectOfType<LoaderManager>());
			app.Wait(4f);
			Assert.Equal("Loader", SceneManager.Instance.CurrentSceneName);
			var loader = Object.FindObjectOfType<LoaderManager>();
			Assert.NotNull(loader);
			Assert.True(loader.gameObject.activeInHierarchy);
		}
	}
}
