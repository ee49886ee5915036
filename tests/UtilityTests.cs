using Xunit;

public class UtilityTests : TestBase
{
	[Fact]
	public void SceneLookupsRoundTrip()
	{
		foreach (Scenes scene in System.Enum.GetValues(typeof(Scenes)))
		{
			if (scene == Scenes.None) continue;
			Assert.Equal(scene, SceneUtility.GetSceneID(SceneUtility.GetIndex(scene)));
			Assert.Equal(scene, SceneUtility.GetSceneIDFromName(SceneUtility.GetStringName(scene)));
		}
	}
}
