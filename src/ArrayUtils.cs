/// <summary>
/// Shuffles the given array in place and returns that same array, for chaining.
/// </summary>
public static class ArrayUtils
{
	public static T[] Shuffle<T>(T[] array)
	{
		array.Shuffle();
		return array;
	}
}
