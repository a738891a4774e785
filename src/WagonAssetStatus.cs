/// <summary>
/// The state of a wagon asset's load: loading, loaded or failed.
/// </summary>
public enum WagonAssetStatus
{
	LOADING,
	SUCCESS,
	ERROR
}
