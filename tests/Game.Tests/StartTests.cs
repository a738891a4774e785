using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void Start_reaches_the_Loader_scene()
		{
			using var app = new AppRun();
			app.Wait(5f);
			Assert.Equal("Loader", SceneManager.Instance.CurrentSceneName);
			var loader = Object.FindObjectOfType<LoaderManager>();
			Assert.NotNull(loader);
			Assert.True(loader.gameObject.activeInHierarchy);
		}
	}
}
