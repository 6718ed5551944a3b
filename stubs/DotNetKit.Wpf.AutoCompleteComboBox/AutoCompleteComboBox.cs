// Replacement for DotNetKit.Wpf.AutoCompleteComboBox (not served here): an editable WPF ComboBox.
using System.Windows.Controls;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        public AutoCompleteComboBox()
        {
            IsEditable = true;
            IsTextSearchEnabled = true;
        }
    }
}
