/*
 * Empty internal marker attribute in the Microsoft.CodeAnalysis namespace, carrying no data.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
