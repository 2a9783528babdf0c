/*
 * Holds a window's bounds and show state as a serializable record, so a window can be saved and
 * later restored.
 */
using System;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace C2Common
{
	[Serializable]
	public class CPersistWindowStateInfo
	{
		public Rectangle Bounds { get; set; }
		public FormWindowState WindowState { get; set; }
	}
}
