/*
 * Runs the Windows Forms message loop around a new FormContainer.
 */
using System;
using System.Windows.Forms;

namespace Aether.Sources;

internal static class Program
{
	[STAThread]
	private static void Main()
	{
		Application.Run(new FormContainer());
	}
}
