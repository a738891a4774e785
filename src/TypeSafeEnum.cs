/*
 * Base of the type-safe enums (Language, LocationGroup): each element has a number and a name, and
 * ToString gives the name, which URLs and PlayerPrefs use.
 */
public abstract class TypeSafeEnum
{
	protected readonly int _value;
	private readonly string _name;

	protected TypeSafeEnum(int value, string name)
	{
		_value = value;
		_name = name;
	}

	public override string ToString()
	{
		return _name;
	}
}
