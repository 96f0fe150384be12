// Stands in for the phone's screen: the shown Forms page and its open alerts as text.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace pelsalin.Device
{
    /// <summary>
    /// One line per control, in the page's order: labels, entries, pickers and radio buttons
    /// (numbered per kind), buttons with their state, images by file, box views by colour, a
    /// carousel's position and its current item; hidden controls are left out, hidden buttons
    /// marked.
    /// </summary>
    public static class PageText
    {
        public static string Of(FormsAppCompatActivity activity)
        {
            var text = new StringBuilder();
            Page page = Application.Current?.MainPage;
            if (page is NavigationPage navigation)
                page = navigation.CurrentPage;
            if (page != null)
                text.Append("== ").Append(page.GetType().Name).Append(string.IsNullOrEmpty(page.Title) ? "" : " " + page.Title).Append('\n');
            var numbers = new Dictionary<string, int>();
            foreach (Element element in Elements(page))
            {
                string line = LineOf(element, numbers);
                if (line != null)
                    text.Append("  ").Append(line).Append('\n');
            }
            if (activity != null)
                lock (activity.Alerts)
                    foreach (var alert in activity.Alerts)
                        text.Append("dialog: ").Append(alert.Title).Append(" - ").Append(alert.Message)
                            .Append(string.Concat(new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => " [" + b + "]"))).Append('\n');
            var request = Android.StandIn.Device.PermissionRequest;
            if (request != null)
                text.Append("permission request: ").Append(string.Join(", ", request.Asked)).Append(" [grant] [deny]\n");
            if (ZXing.Mobile.MobileBarcodeScanner.IsOpen)
                text.Append("scanner open\n");
            return text.ToString();
        }

        /// <summary>
        /// The page's visible elements in order; a hidden button is given, the inside of any other
        /// hidden element is not.
        /// </summary>
        public static IEnumerable<Element> Elements(Element element)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible && !(element is Button))
                yield break;
            yield return element;
            // A carousel shows its current item through its item template.
            if (element is CarouselView carousel && carousel.ItemTemplate != null && carousel.CurrentItem != null)
            {
                var item = (View)carousel.ItemTemplate.CreateContent();
                item.BindingContext = carousel.CurrentItem;
                foreach (Element inner in Elements(item))
                    yield return inner;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (Element inner in Elements(child))
                    yield return inner;
        }

        /// <summary>
        /// An entry's, picker's or radio button's name: its placeholder, title or content, else the text of the label just
        /// before it.
        /// </summary>
        public static string NameOf(VisualElement control)
        {
            string own = (control as Entry)?.Placeholder ?? (control as Picker)?.Title ?? (control as RadioButton)?.Content as string;
            if (!string.IsNullOrEmpty(own))
                return own;
            Element page = control;
            while (page.Parent != null && !(page is Page))
                page = page.Parent;
            return Elements(page).TakeWhile(e => e != control).OfType<Label>().LastOrDefault()?.Text ?? string.Empty;
        }

        private static string LineOf(Element element, Dictionary<string, int> numbers)
        {
            switch (element)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    return "label: " + label.Text;
                case Entry entry:
                    return "entry " + Next("entry", numbers) + " (" + NameOf(entry) + "): " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + Disabled(entry);
                case Picker picker:
                    return "picker " + Next("picker", numbers) + " (" + NameOf(picker) + "): " + picker.SelectedItem
                        + " [" + string.Join(" | ", picker.Items) + "]" + Disabled(picker);
                case Button button when !string.IsNullOrEmpty(button.Text) || button.ImageSource != null:
                    return "button [" + (string.IsNullOrEmpty(button.Text) ? FileOf(button.ImageSource) : button.Text) + "]"
                        + (button.IsVisible ? "" : " (hidden)") + Disabled(button);
                case RadioButton radio:
                    return "radio " + Next("radio", numbers) + " (" + NameOf(radio) + "): " + (radio.IsChecked ? "(x)" : "( )") + Disabled(radio);
                case CarouselView carousel when carousel.ItemsSource is System.Collections.IList items:
                    return "carousel: item " + (items.IndexOf(carousel.CurrentItem) + 1) + " of " + items.Count;
                case Image image:
                    return "image: " + FileOf(image.Source);
                case ActivityIndicator busy when busy.IsRunning:
                    return "busy";
                case BoxView box:
                    return "box: " + ColorName(box.Color);
                default:
                    return null;
            }
        }

        private static int Next(string kind, Dictionary<string, int> numbers)
        {
            numbers.TryGetValue(kind, out int number);
            return numbers[kind] = number + 1;
        }

        private static string Disabled(VisualElement control)
        {
            return control.IsEnabled ? "" : " (disabled)";
        }

        /// <summary>
        /// The name of Color's field of that colour, else its hex value.
        /// </summary>
        private static string ColorName(Color color)
        {
            return typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(Color) && color.Equals(f.GetValue(null)))?.Name ?? color.ToHex();
        }

        private static string FileOf(ImageSource source)
        {
            return (source as FileImageSource)?.File ?? source?.ToString();
        }
    }
}
