/*
 * Runs PacketForm as main window through ApplicationHelper on an STA thread.
 */
using System;
using Solveto.Net.Packets.UI.WinForms;
using Solveto.Windows.Forms;

namespace Solveto
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			ApplicationHelper.Run(typeof(PacketForm));
		}
	}
}
