// Stand-in for HandyControl's MessageBox (HandyControl is not served by the package registry here):
// Show asks the operator through WPF's own System.Windows.MessageBox with the same arguments.
using System.Windows;

namespace HandyControl.Controls
{
    public class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageBoxText, caption, button, icon);
        }
    }
}
