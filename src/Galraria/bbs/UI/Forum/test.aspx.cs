/*
 * Writes the server's current local date into the page response on load.
 */
using System;
using Galraria.Utils;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Forum{
	public class test : Main {
		private void Page_Load(object sender, System.EventArgs e) {
			DateTime d = System.DateTime.Now;
			// "yyy" gives at least three year digits, "M" an unpadded month, and "dd" a two-digit
			// day.
			Response.Write(d.ToString("yyy-M-dd"));
		}

		protected override void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent() {
			Load += Page_Load;
		}
	}
}
