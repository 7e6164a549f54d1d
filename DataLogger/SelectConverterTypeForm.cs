/*
 * Dialog that lists converter type names in a drop-down. After it closes, SelectedCgNoIndex gives
 * the chosen entry's position in the array that was passed in, or -1 if none was picked.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataLogger
{
    public partial class SelectConverterTypeForm : Form
    {
        public SelectConverterTypeForm(string[] converterTypes)
        {
            InitializeComponent();

            comboBox_ConverterTypes.Items.AddRange(converterTypes);
        }

        public int SelectedCgNoIndex
        {
            get 
            {
                return comboBox_ConverterTypes.SelectedIndex;
            }
        }
    }
}
