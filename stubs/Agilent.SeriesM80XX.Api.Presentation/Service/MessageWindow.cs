// Stands in for the host shell's message window (not served): a modal window with the text and one
// or two buttons; true when the first button was pressed.
using System.Windows;
using System.Windows.Controls;

namespace Agilent.SeriesM80XX.Api.Presentation.Service
{
    internal static class MessageWindow
    {
        public static bool Ask(string caption, string text, string buttonOne, string buttonTwo)
        {
            Window window = new Window { Title = caption, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            bool first = false;
            foreach (string label in new[] { buttonOne, buttonTwo })
            {
                if (label == null) continue;
                Button button = new Button { Content = label, MinWidth = 75, Margin = new Thickness(5) };
                bool isFirst = label == buttonOne;
                button.Click += (sender, e) => { first = isFirst; window.Close(); };
                buttons.Children.Add(button);
            }
            StackPanel content = new StackPanel { Margin = new Thickness(10) };
            content.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 500 });
            content.Children.Add(buttons);
            window.Content = content;
            window.ShowDialog();
            return first;
        }
    }
}
