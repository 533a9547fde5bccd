using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Solveto.Diagnostics.RegSvc;
using Solveto.Properties;
using Solveto.Win32;
using Solveto.Windows.Forms;

namespace Solveto
{
	/// <summary>
	/// The running product: its names from the entry assembly's attributes, and its trial and
	/// registration, kept per user in the registry under Software\company\product.
	/// </summary>
	public class ProductAssembly
	{
		private const int TrialDays = 30;
		private const string MailValueName = "Mail";
		private const string KeyValueName = "Key";
		private const string TrialStartValueName = "TrialStart";

		private static ProductAssembly _Default;

		private readonly string _Product;
		private readonly string _Title;
		private readonly string _Version;
		private readonly string _Copyright;
		private readonly string _RegistryPath;

		internal ProductAssembly(Assembly assembly)
		{
			AssemblyName name = assembly.GetName();
			_Product = GetAttributeText<AssemblyProductAttribute>(assembly, a => a.Product, name.Name);
			_Title = GetAttributeText<AssemblyTitleAttribute>(assembly, a => a.Title, _Product);
			_Version = name.Version.ToString();
			_Copyright = GetAttributeText<AssemblyCopyrightAttribute>(assembly, a => a.Copyright, string.Empty);
			string company = GetAttributeText<AssemblyCompanyAttribute>(assembly, a => a.Company, string.Empty);
			_RegistryPath = @"Software\" + company + @"\" + _Product;
		}

		private static string GetAttributeText<T>(Assembly assembly, Func<T, string> text, string defaultText) where T : Attribute
		{
			T attribute = (T)Attribute.GetCustomAttribute(assembly, typeof(T));
			string s = attribute != null ? text(attribute) : null;
			return string.IsNullOrEmpty(s) ? defaultText : s;
		}

		/// <summary>
		/// The product of the running program, read once from the entry assembly.
		/// </summary>
		public static ProductAssembly Default
		{
			get
			{
				if (_Default == null)
				{
					Assembly entry = Assembly.GetEntryAssembly();
					if (entry != null)
						_Default = new ProductAssembly(entry);
				}
				return _Default;
			}
		}

		/// <summary>
		/// Raised when the registration is stored or cleared.
		/// </summary>
		public static event EventHandler StateChanged;

		public string Title
		{
			get { return _Title; }
		}

		public string TitleLong
		{
			get { return _Title + " " + _Version; }
		}

		public string Copyright
		{
			get { return _Copyright; }
		}

		/// <summary>
		/// The registered mail address, or empty when none is stored.
		/// </summary>
		public string MailAddress
		{
			get { return GetValue(MailValueName); }
		}

		public bool IsRegistered
		{
			get { return IsValidKey(MailAddress, GetValue(KeyValueName)); }
		}

		/// <summary>
		/// The first read starts the trial; it is over once more than TrialDays have passed since.
		/// A stored start that can't be read, or one later than now, counts as over.
		/// </summary>
		public bool IsTrialExpired
		{
			get { return TrialDaysLeft < 0; }
		}

		private int TrialDaysLeft
		{
			get
			{
				string text = GetValue(TrialStartValueName);
				DateTime start;
				if (text.Length == 0)
				{
					start = DateTime.UtcNow;
					SetValue(TrialStartValueName, start.ToString("o", CultureInfo.InvariantCulture));
				}
				else if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out start) || start > DateTime.UtcNow)
				{
					return -1;
				}
				TimeSpan used = DateTime.UtcNow - start;
				return used > TimeSpan.FromDays(TrialDays) ? -1 : TrialDays - (int)used.TotalDays;
			}
		}

		public string RegistrationStateText
		{
			get
			{
				if (IsRegistered)
					return string.Format(Resources.RegisterStateRegistered, MailAddress);
				int daysLeft = TrialDaysLeft;
				if (daysLeft < 0)
					return Resources.RegisterStateTrialExpired;
				return string.Format(Resources.RegisterStateTrial, daysLeft);
			}
		}

		/// <summary>
		/// This machine's first non-loopback physical address as 12 hex digits, or empty.
		/// </summary>
		public static string GetPhysicalAddress()
		{
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					continue;
				string address = ni.GetPhysicalAddress().ToString();
				if (address.Length == 12)
					return address;
			}
			return string.Empty;
		}

		private bool IsValidKey(string mail, string key)
		{
			if (string.IsNullOrEmpty(mail) || string.IsNullOrEmpty(key))
				return false;
			string expected = Scrambler.Scramble(_Product, mail, GetPhysicalAddress());
			return expected != null && expected == key;
		}

		/// <summary>
		/// Stores mail and key when the key belongs to them on this machine; throws otherwise.
		/// The password is not needed for an offline key.
		/// </summary>
		public void ValidateRegistration(string mail, string password, string key)
		{
			if (!IsValidKey(mail, key))
				throw new ArgumentException(Resources.RegisterInvalidKey);
			SetValue(MailValueName, mail);
			SetValue(KeyValueName, key);
			OnStateChanged();
		}

		/// <summary>
		/// Removes the stored registration. The trial start stays.
		/// </summary>
		public void ClearRegistrations()
		{
			SetValue(MailValueName, null);
			SetValue(KeyValueName, null);
			OnStateChanged();
		}

		private void OnStateChanged()
		{
			EventHandler handler = StateChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		private string GetValue(string name)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_RegistryPath))
			{
				string value = key != null ? key.GetValue(name) as string : null;
				return value ?? string.Empty;
			}
		}

		private void SetValue(string name, string value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_RegistryPath))
			{
				if (value == null)
					key.DeleteValue(name, false);
				else
					key.SetValue(name, value);
			}
		}

		/// <summary>
		/// The redirect page for a category, e.g. Register, with the product, the category and the
		/// given "name=value" pairs in its query.
		/// </summary>
		public Uri GetRedirUri(string category, params string[] query)
		{
			StringBuilder sb = new StringBuilder(Settings.Default.WebRedirUrl);
			sb.Append("?product=").Append(Uri.EscapeDataString(_Product));
			sb.Append("&category=").Append(Uri.EscapeDataString(category));
			foreach (string pair in query)
			{
				string value;
				string name = UriQueryCollection.SplitNameAndValue(pair, out value);
				sb.Append('&').Append(Uri.EscapeDataString(name)).Append('=').Append(Uri.EscapeDataString(value));
			}
			return new Uri(sb.ToString());
		}

		public void GoToRedir(string category)
		{
			WebBrowserWindow.GoToWeb(GetRedirUri(category));
		}

		public void OnWebBrowserNavigating(WebBrowser webBrowser, WebBrowserNavigatingEventArgs e)
		{
			HandleAnswer(e.Url, e);
		}

		public void OnWebBrowserDocumentCompleted(WebBrowser webBrowser, WebBrowserDocumentCompletedEventArgs e)
		{
			HandleAnswer(e.Url, null);
		}

		/// <summary>
		/// The redirect site answers a Register or Unregister page by navigating to a URI whose
		/// query holds state, and for Paid also email and key. A navigation that carries an answer
		/// is cancelled; any other URI is left alone.
		/// </summary>
		private void HandleAnswer(Uri uri, WebBrowserNavigatingEventArgs navigating)
		{
			Dictionary<string, string> query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string pair in UriQueryCollection.Split(uri))
			{
				string value;
				string name = UriQueryCollection.SplitNameAndValue(pair, out value);
				query[name] = Uri.UnescapeDataString(value);
			}
			string stateText;
			StateValues state;
			if (!query.TryGetValue("state", out stateText) || !Enum.TryParse(stateText, true, out state))
				return;
			if (navigating != null)
				navigating.Cancel = true;

			switch (state)
			{
				case StateValues.Paid:
					string mail, key;
					query.TryGetValue("email", out mail);
					query.TryGetValue("key", out key);
					ValidateRegistration(mail, string.Empty, key);
					break;
				case StateValues.None:
					ClearRegistrations();
					break;
				case StateValues.Expired:
					throw new InvalidOperationException(Resources.RegisterExpired);
				default:
					throw new InvalidOperationException(Resources.RegisterServerError);
			}
		}

		/// <summary>
		/// The product part of an error report's environment.
		/// </summary>
		public void WriteSupportInfoTo(XmlWriter writer)
		{
			writer.WriteElementString("product", _Title);
			writer.WriteElementString("version", _Version);
			writer.WriteElementString("registration", RegistrationStateText);
			writer.WriteElementString("mail", MailAddress);
		}

		/// <summary>
		/// Appends a Help menu whose About item shows the About dialog over the strip's form.
		/// </summary>
		public void AddHelpMenu(MenuStrip menuStrip)
		{
			ToolStripMenuItem about = new ToolStripMenuItem(string.Format(Resources.HelpAboutMenu, _Title));
			about.Click += delegate
			{
				using (AboutForm form = new AboutForm())
				{
					form.ShowDialog(menuStrip.FindForm());
				}
			};
			ToolStripMenuItem help = new ToolStripMenuItem(Resources.HelpMenu);
			help.DropDownItems.Add(about);
			menuStrip.Items.Add(help);
		}
	}
}
