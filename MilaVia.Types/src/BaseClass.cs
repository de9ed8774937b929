/*
 * Declares a class whose only member is one public integer constant.
 */
namespace MilaVia.Types
{
    public class BaseClass
    {
        public const int dayOfTheDays = 11;
       
    }
}
