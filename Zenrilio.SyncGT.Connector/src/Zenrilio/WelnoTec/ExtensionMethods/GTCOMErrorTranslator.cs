/*
 * Part of a partial class; this part adds only a public parameterless constructor with an empty
 * body.
 */
namespace Zenrilio.WelnoTec.ExtensionMethods
{
    public partial class GTCOMErrorTranslator
    {
        public GTCOMErrorTranslator()
        {
        }
    }
}
