/*
 * Plain settable properties for two window handles, a size, an orientation, a height and a URL,
 * with no defaults or validation.
 */
using System;
using System.Drawing;

namespace ToolBarLib.Views {
	public class ActivityStartModel {
		public IntPtr ToolWindowHandle { get; set; }
		public IntPtr PptWindowHandle { get; set; }
		public SizeF Size { get; set; }
		public ShiftLocation Orientation { get; set; }
		public int Height { get; set; }
		public string URL { get; set; }
	}
}
