// Replacement for DotNetKit.Wpf.AutoCompleteComboBox (not served here): an editable WPF ComboBox, whose text search completes what is typed.
using System.Windows.Controls;

namespace DotNetKit.Windows.Controls
{
    public class AutoCompleteComboBox : ComboBox
    {
        public AutoCompleteComboBox()
        {
            IsEditable = true;
        }
    }
}
