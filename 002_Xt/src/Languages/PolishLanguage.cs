/*
 * Describes Polish as a language: its name is the neutral "pl" culture's native name passed
 * through UppercaseFirst, and its code is pl-PL.
 */
using System.Globalization;
using Xt.Helpers;

namespace Xt.Languages
{
    public class PolishLanguage : LanguageBase
    {
        #region Properties

        public override string Name
        {
            get { return CultureInfo.GetCultureInfo("pl").NativeName.UppercaseFirst(); }
        }

        public override string Code
        {
            get { return "pl-PL"; }
        }

        #endregion
    }
}
