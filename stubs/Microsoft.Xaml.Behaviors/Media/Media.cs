// Stand-in for the Microsoft.Xaml.Behaviors package: its Media namespace, which GarteMex names in
// a using directive but takes nothing from.
namespace Microsoft.Xaml.Behaviors.Media
{
    internal static class NamespaceDoc
    {
    }
}
