/*
 * Shows a parameter name in a text block beside its value in a text box, both set once from the
 * constructor arguments.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ElmeDor.UserControls
{
    /// <summary>
    /// Логика взаимодействия для ParameterValueSmall.xaml
    /// </summary>
    public partial class ParameterValueSmall : UserControl
    {
        public ParameterValueSmall(string parameter,string value)
        {
            InitializeComponent();
            ParameterTextBlock.Text = parameter;
            ValueTextBox.Text = value;
        }
    }
}
