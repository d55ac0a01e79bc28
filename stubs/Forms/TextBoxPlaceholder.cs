// Stand-in for TextBox.PlaceholderText, which .NET Framework (and so Mono) lacks: a grey label
// inside the box that shows while the box is empty.
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms;

public static class TextBoxPlaceholder
{
	private sealed class PlaceholderLabel : Label
	{
	}

	extension(TextBox textBox)
	{
		public string PlaceholderText
		{
			get => textBox.Controls.OfType<PlaceholderLabel>().FirstOrDefault()?.Text ?? "";
			set
			{
				PlaceholderLabel label = textBox.Controls.OfType<PlaceholderLabel>().FirstOrDefault();
				if (label == null)
				{
					label = new PlaceholderLabel { AutoSize = true, Location = Point.Empty, ForeColor = SystemColors.GrayText, Cursor = Cursors.IBeam };
					label.Click += (_, _) => textBox.Focus();
					textBox.TextChanged += (_, _) => label.Visible = textBox.TextLength == 0;
					textBox.Controls.Add(label);
				}
				label.Text = value;
				label.Visible = textBox.TextLength == 0;
			}
		}
	}
}
