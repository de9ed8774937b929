/*
 * Mutable value type pairing a parameter name with its string value.
 */
namespace MilaVia.Classes
{
    public struct MMStringFormaterValue
    {
        public string parameterName;
        public string parameterValue;
    }
}
