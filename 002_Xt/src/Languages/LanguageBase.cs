namespace Xt.Languages
{
	/// <summary>
	/// Represents a base language with a <see cref="Name" /> and <see cref="Code" />.
	/// </summary>
	public abstract class LanguageBase
	{


		/// <summary>
		/// Gets the name of this <see cref="LanguageBase" />.
		/// </summary>
		public abstract string Name { get; }

		/// <summary>
		/// Gets the code of this <see cref="LanguageBase" />.
		/// </summary>
		public abstract string Code { get; }

	}
}
