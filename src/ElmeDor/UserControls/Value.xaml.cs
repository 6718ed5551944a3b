/*
 * Shows one parameter's name in a text block beside its value in a text box.
 */
using System.Windows.Controls;

namespace ElmeDor.UserControls
{
    public partial class Value : UserControl
    {
        public Value(string parameter, string value)
        {
            InitializeComponent();
            ParameterTextBlock.Text = parameter;
            ValueTextBox.Text = value;
        }
    }
}
