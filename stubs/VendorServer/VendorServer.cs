// Stand-in for the maker's web server, listening on this machine only. It stores each error
// report sent with AppMessageXml2 as a file and answers with a node naming that file. It also
// stands in for the licence and purchase site: every Redir.aspx request gets a page that refuses,
// so nothing is ever paid or registered here and no product key is given.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace Stubs
{
	public static class VendorServer
	{
		private const string RegistNamespace = "http://vendor.example/Regist";
		private const string RefusalPage = "<html><body><h1>Not available</h1><p>This server stands in for the licence and purchase site. It registers nothing and gives no product key.</p></body></html>";
		private static int _ReportCount;

		/// <summary>
		/// Arguments: port (default 8731) and the folder for reports (default "reports").
		/// </summary>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
			string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "reports");
			Start(port, folder);
			Console.WriteLine("Listening on http://127.0.0.1:{0}/, reports go to {1}", port, folder);
			Thread.Sleep(Timeout.Infinite);
		}

		public static HttpListener Start(int port, string folder)
		{
			Directory.CreateDirectory(folder);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			ThreadPool.QueueUserWorkItem(delegate { Serve(listener, folder); });
			return listener;
		}

		private static void Serve(HttpListener listener, string folder)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					// The listener was stopped.
					return;
				}
				try
				{
					Answer(context, folder);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private static void Answer(HttpListenerContext context, string folder)
		{
			string path = context.Request.Url.AbsolutePath;
			if (path.EndsWith("/Redir.aspx", StringComparison.OrdinalIgnoreCase))
				Write(context.Response, "text/html", RefusalPage);
			else if (path.EndsWith("/RegSvc.asmx", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "POST")
				Write(context.Response, "text/xml", StoreReport(context.Request.InputStream, folder));
			else
				context.Response.StatusCode = 404;
		}

		private static string StoreReport(Stream body, string folder)
		{
			XmlDocument request = new XmlDocument();
			request.Load(body);
			XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
			ns.AddNamespace("r", RegistNamespace);
			XmlNode report = request.SelectSingleNode("//r:AppMessageXml2/r:node", ns);
			if (report == null)
				throw new InvalidDataException("No AppMessageXml2 report");

			string name = string.Format("report-{0:yyyyMMddHHmmss}-{1}.xml", DateTime.UtcNow, Interlocked.Increment(ref _ReportCount));
			File.WriteAllText(Path.Combine(folder, name), report.InnerXml, Encoding.UTF8);
			return "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ "<AppMessageXml2Response xmlns=\"" + RegistNamespace + "\"><AppMessageXml2Result>"
				+ "<stored xmlns=\"\" file=\"" + name + "\" />"
				+ "</AppMessageXml2Result></AppMessageXml2Response></soap:Body></soap:Envelope>";
		}

		private static void Write(HttpListenerResponse response, string contentType, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			response.ContentType = contentType + "; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}
	}
}
