/*
 * Tests of product registration support. They run against a ProductAssembly built from the test
 * assembly, so all registry values live under that product's own key. They cover the stored trial
 * start, a start that can't be read or lies in the future, and the redirect URI. They also cover
 * how answers seen by the embedded browser are handled, sending an error report to a local stub
 * server, and the About dialog's offline key page. Tests that change shared state restore it in
 * finally blocks: the registry value, the static default product, an event handler and a setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Solveto.Diagnostics;
using Solveto.Net.Packets.UI;
using Solveto.Net.Packets.UI.WinForms;
using Solveto.Properties;
using Solveto.Windows.Forms;
using Xunit;

namespace Solveto.Tests
{
	/// <summary>
	/// The test assembly is a product of its own (company Solveto, product Solveto.Tests), so
	/// these tests leave the program's registration alone. No test here has a valid key.
	/// </summary>
	public class ProductAssemblyTests
	{
		/// <summary>
		/// Built once and shared by every test in the class.
		/// </summary>
		static readonly ProductAssembly Product = new ProductAssembly(typeof(ProductAssemblyTests).Assembly);

		/// <summary>
		/// Returns the string value under the test product's key, or null when the key or the value
		/// is absent.
		/// </summary>
		static string Stored(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Solveto\Solveto.Tests"))
				return key == null ? null : key.GetValue(name) as string;
		}

		/// <summary>
		/// A null value deletes the entry, with no error if it is already missing; any other value
		/// is written.
		/// </summary>
		static void Store(string name, string value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Solveto\Solveto.Tests"))
			{
				if (value == null)
					key.DeleteValue(name, false);
				else
					key.SetValue(name, value);
			}
		}

		static WebBrowserNavigatingEventArgs Navigating(string query)
		{
			// The query is appended to a fixed result-page path on the loopback host.
			return new WebBrowserNavigatingEventArgs(new Uri("http://127.0.0.1/Regist/Done.aspx" + query), "");
		}

		[Fact]
		public void ClearingRegistrationsKeepsTheTrialStart()
		{
			// IsTrialExpired is read first, and the test then expects a TrialStart value to be
			// stored.
			bool expired = Product.IsTrialExpired;
			string start = Stored("TrialStart");
			Assert.NotNull(start);

			// Clearing registrations must leave both the stored start and the expiry result
			// unchanged.
			Product.ClearRegistrations();
			Assert.Equal(start, Stored("TrialStart"));
			Assert.Equal(expired, Product.IsTrialExpired);
		}

		[Fact]
		public void TrialStartThatCantBeReadOrLiesAheadIsExpiredAndFileOpenOpensNothing()
		{
			string start = Stored("TrialStart");
			// The static default product is swapped for the test product so the main window checks
			// this trial. The original is put back in finally.
			FieldInfo running = typeof(ProductAssembly).GetField("_Default", BindingFlags.NonPublic | BindingFlags.Static);
			object program = running.GetValue(null);
			try
			{
				Store("TrialStart", "not a date");
				Assert.True(Product.IsTrialExpired);

				// A start one day in the future also counts as expired.
				Store("TrialStart", DateTime.UtcNow.AddDays(1).ToString("o", CultureInfo.InvariantCulture));
				Assert.True(Product.IsTrialExpired);
				running.SetValue(null, Product);
				using (PacketForm form = UI.ShowMainWindow())
				{
					PacketDocument doc = form.PacketDocument;
					// With the trial expired, File > Open shows only the About dialog and keeps
					// the current document.
					Assert.Equal(new[] { "AboutForm" }, UI.Answering(() => UI.Menu(form, "File", "Open").PerformClick()));
					Assert.Same(doc, form.PacketDocument);
				}
			}
			finally
			{
				running.SetValue(null, program);
				Store("TrialStart", start);
			}
		}

		[Fact]
		public void RedirUriCarriesTheProductTheCategoryAndTheEscapedPairs()
		{
			Uri uri = Product.GetRedirUri("Register", "email=a+b@example.com", "mid=00AABBCCDDEE");
			// "+" and "@" in a value are percent-escaped to %2B and %40, while a value made of
			// letters and digits stays as it is.
			Assert.Equal(Settings.Default.WebRedirUrl + "?product=Solveto.Tests&category=Register&email=a%2Bb%40example.com&mid=00AABBCCDDEE", uri.OriginalString);
		}

		[Fact]
		public void RedirectSiteAnswersAreTakenAndCancelledWhileOtherPagesPass()
		{
			WebBrowserNavigatingEventArgs page = Navigating("?product=Solveto.Tests&category=Register");
			// A page with product and category but no state passes through uncancelled.
			Product.OnWebBrowserNavigating(null, page);
			Assert.False(page.Cancel);

			int changes = 0;
			EventHandler changed = delegate { changes++; };
			ProductAssembly.StateChanged += changed;
			try
			{
				WebBrowserNavigatingEventArgs none = Navigating("?state=None");
				// A state answer is cancelled so the browser doesn't show the page, and "None"
				// raises StateChanged once.
				Product.OnWebBrowserNavigating(null, none);
				Assert.True(none.Cancel);
				Assert.Equal(1, changes);

				WebBrowserNavigatingEventArgs paid = Navigating("?state=Paid&email=user%40example.com&key=WRONG-KEY");
				// A paid answer whose key fails the check throws ArgumentException, is still
				// cancelled, and raises no StateChanged.
				Assert.Throws<ArgumentException>(() => Product.OnWebBrowserNavigating(null, paid));
				Assert.True(paid.Cancel);
				Assert.False(Product.IsRegistered);
				Assert.Equal(1, changes);

				// "Expired" throws InvalidOperationException carrying the RegisterExpired resource
				// text.
				InvalidOperationException expired = Assert.Throws<InvalidOperationException>(() => Product.OnWebBrowserNavigating(null, Navigating("?state=Expired")));
				Assert.Equal(Resources.RegisterExpired, expired.Message);
			}
			finally
			{
				ProductAssembly.StateChanged -= changed;
			}
		}

		[Fact]
		public void ErrorReportIsStoredByTheMakersServer()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			// Binding port 0 lets the system pick a free port, which is released again for the
			// stub server.
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			string folder = Pdml.TempPath("");
			HttpListener server = Stubs.VendorServer.Start(port, folder);
			object url = Settings.Default["Solveto_jp_co_solveto_www_RegSvc"];
			// The service URL setting points at the stub during the test and is restored in
			// finally.
			Settings.Default["Solveto_jp_co_solveto_www_RegSvc"] = "http://127.0.0.1:" + port + "/Regist/RegSvc.asmx";
			try
			{
				ErrorInfo error;
				try
				{
					// The exception is thrown and caught so ErrorInfo sees a real thrown
					// exception. The "<" and ">" in the message check that it survives as XML
					// text.
					throw new InvalidOperationException("Broken <thing>");
				}
				catch (Exception ex)
				{
					error = new ErrorInfo(ex);
				}
				// The error dialog is accepted and a message box follows, while the stub writes
				// the report into the folder.
				Assert.Equal(new[] { "ErrorDialog", "MessageBoxForm" }, UI.Answering(() => ErrorDialog.ShowAndSend(null, error), f => f is ErrorDialog && UI.Ok(f)));
				string file = Directory.GetFiles(folder).Single();
				XmlDocument report = new XmlDocument();
				report.Load(file);
				Assert.Equal("System.InvalidOperationException", report.SelectSingleNode("/errorinfo/exception/@type").Value);
				Assert.Equal("Broken <thing>", report.SelectSingleNode("/errorinfo/exception/message").InnerText);
				Assert.Equal(ProductAssembly.Default.Title, report.SelectSingleNode("/errorinfo/environment/product").InnerText);
				Assert.NotNull(report.SelectSingleNode("/errorinfo/environment/registration"));

				// Sending again stores a second file, whose name appears in the server's answer.
				XmlNode answer = error.Send();
				Assert.Contains(Path.GetFileName(Directory.GetFiles(folder).Single(f => f != file)), answer.OuterXml);
			}
			finally
			{
				Settings.Default["Solveto_jp_co_solveto_www_RegSvc"] = url;
				server.Stop();
			}
		}

		[Fact]
		public void AboutDialogRefusesAWrongOfflineKey()
		{
			using (PacketForm form = UI.ShowMainWindow())
			{
				List<string> seen = UI.Answering(() => UI.Menu(form, "Help", "About").PerformClick(), f =>
				{
					if (!(f is AboutForm))
						return false;
					// The offline page's refusal is a modal message of its own, so the steps run
					// after this answer returns.
					f.BeginInvoke(new Action(() =>
					{
						// Choosing the offline option and pressing OK opens the key page. The
						// second OK submits the wrong key, and its refusal is the MessageBoxForm
						// seen below.
						UI.Field<RadioButton>(f, "_OfflineButton").Checked = true;
						UI.Call(f, "OnOK", EventArgs.Empty);
						OfflineKeyControl page = UI.Field<OfflineKeyControl>(f, "_OfflineKeyControl");
						UI.Field<TextBox>(page, "_MailAddress").Text = "user@example.com";
						UI.Field<TextBox>(page, "_ProductKey").Text = "WRONG-KEY";
						UI.Call(f, "OnOK", EventArgs.Empty);
						f.Close();
					}));
					return true;
				});
				Assert.Equal(new[] { "AboutForm", "MessageBoxForm" }, seen);
				// The refused key leaves the running product unregistered.
				Assert.False(ProductAssembly.Default.IsRegistered);
			}
		}
	}
}
