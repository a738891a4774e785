/// <summary>
/// Told when the day cycle switches to day or to night.
/// </summary>
public interface IDayCycleListener
{
	void HandleDay();
	void HandleNight();
}
