/*
 * Holds the code analysis category and rule identifiers as constants, so that suppression
 * attributes elsewhere can name them without repeating the literal strings.
 */
namespace Solmeren.IdentityModel
{
    /// <summary>
    /// Category and rule names for code analysis suppressions.
    /// </summary>
    internal static class FxCop
    {
        internal static class Category
        {
            public const string Naming = "Microsoft.Naming";
        }

        internal static class Rule
        {
            public const string TypeNamesMustBeginWithUpperCaseLetter = "CA1709:IdentifiersShouldBeCasedCorrectly";
            public const string TypesMustBeMatchedWithTypeRules = "CA1704:IdentifiersShouldBeSpelledCorrectly";
        }
    }
}
