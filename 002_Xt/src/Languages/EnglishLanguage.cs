using System.Globalization;

using Xt.Helpers;


namespace Xt.Languages
{
	/// <summary>
	/// Represents the English language.
	/// </summary>
	public class EnglishLanguage : LanguageBase
	{


		/// <summary>
		/// Gets the name of this <see cref="EnglishLanguage" /> object.
		/// </summary>
		public override string Name
		{
			get
			{
				// The name comes from the neutral "en" culture, while Code reports the specific
				// "en-US".
				return CultureInfo.GetCultureInfo("en").NativeName.UppercaseFirst();
			}
		}

		/// <summary>
		/// Gets the code of this <see cref="EnglishLanguage" />.
		/// </summary>
		public override string Code
		{
			get { return "en-US"; }
		}

	}
}
