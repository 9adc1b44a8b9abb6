/*
 * A combo box that can blank both its selection and its text for a new lot.
 */
using System.Windows.Forms;

namespace MiscloseApp
{
	public class LotComboBox : ComboBox
	{
		public void NewMisclose()
		{
			SelectedIndex = -1;
			Text = "";
		}

		public void SetSelectedText(string str)
		{
			Text = str;
		}
	}
}
