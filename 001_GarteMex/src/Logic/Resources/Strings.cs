/*
 * Holds a fixed message for reporting an unrecognised control type.
 */
namespace GarteMex.Logic.Resources
{
    internal static class Strings
    {
        public const string UnknownControlType = "Unknown control type.";
    }
}
