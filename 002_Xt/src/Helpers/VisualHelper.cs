using System.Windows;
using System.Windows.Media;

namespace Xt.Helpers
{
    /// <summary>
    /// Extension methods for the visual tree.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>
        /// Finds the first descendant of the given type in the visual tree, depth first.
        /// </summary>
        /// <typeparam name="T">The type of the descendant.</typeparam>
        /// <param name="parent">The element whose descendants are searched.</param>
        /// <returns>The descendant, or null when there is none.</returns>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var found = child as T ?? child.FindChild<T>();
                if (found != null) return found;
            }
            return null;
        }
    }
}
