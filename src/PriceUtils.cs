using System.Text.RegularExpressions;

public static class PriceUtils
{
	// A store product id: lowercase letters, digits, '_' and '.', starting with a letter or digit.
	public static bool IsValidSku(string sku)
	{
		return sku != null && Regex.IsMatch(sku, "^[a-z0-9][a-z0-9_.]*$");
	}
}
