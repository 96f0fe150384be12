/*
 * Turns a XAML markup value into text: ProvideValue looks up the resource whose name is in Value,
 * using Properties.Resources.Culture, and the untyped interface method returns the same string.
 */
using System;
using Xamarin.Forms.Xaml;

namespace pelsalin
{
    /// <summary>
    /// XAML markup extension: the string resource named by Value.
    /// </summary>
    public class TextResources : IMarkupExtension<string>
    {
        public string Value { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            // ResourceManager.GetString returns null when no resource has that name.
            return Properties.Resources.ResourceManager.GetString(Value, Properties.Resources.Culture);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
