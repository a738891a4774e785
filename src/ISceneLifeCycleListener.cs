/// <summary>
/// Told when its scene is activated (reused or not, after lastSceneName), deactivated or destroyed.
/// </summary>
public interface ISceneLifeCycleListener
{
	void Activated(bool reuse, string lastSceneName);
	void Desactived();
	void Destroyed();
}
