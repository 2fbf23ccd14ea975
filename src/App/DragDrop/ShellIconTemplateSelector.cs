/*
 * Picks the WPF data template for tree items: a TreeNodeBase with a non-null ShellIcon gets
 * ShellTemplate, and every other item gets DefaultTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.DragDrop
{
    internal sealed class ShellIconTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public ShellIconTemplateSelector() { }

        public System.Windows.DataTemplate ShellTemplate { get; set; }
        public System.Windows.DataTemplate DefaultTemplate { get; set; }
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Null items and items of any other type skip this check and receive DefaultTemplate.
            if(item is TreeNodeBase file)
            {
                if (file.ShellIcon != null)
                {
                    return ShellTemplate;
                }
            }
            return DefaultTemplate;
        }
    }
}
