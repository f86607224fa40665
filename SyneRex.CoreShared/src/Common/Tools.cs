using System.Linq;

namespace SyneRex.CoreShared.Common
{
	/// <summary>
	/// Small checks on user input.
	/// </summary>
	public static class Tools
	{
		/// <summary>
		/// True when the text is not empty and holds only digits.
		/// </summary>
		public static bool IsStringNumeric(string input)
		{
			return !string.IsNullOrEmpty(input) && input.All(char.IsDigit);
		}
	}
}
