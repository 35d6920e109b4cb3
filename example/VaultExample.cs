using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace Obvifen.PRIVAVEX.Vault.Toolkit.Example
{
	/// <summary>
	/// The web application's part: answers variable=NAME[&amp;segment=CODE] with the program
	/// variable (its message number and text when the variable is unknown), and text=... with the
	/// text's restricted words in bold.
	/// </summary>
	public class VaultHandler : IHttpHandler, IRequiresSessionState
	{
		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			string variable = context.Request.QueryString["variable"];
			string segment = context.Request.QueryString["segment"];
			string text = context.Request.QueryString["text"];

			if (variable != null)
			{
				AppConfig config = AppConfig.GetInstance();
#pragma warning disable 618
				string value = segment == null ? config.GetProgramVariable(variable) : config.GetProgramVariable(variable, segment);
#pragma warning restore 618
				context.Response.Write(config.MessageNumber == 0 ? value : config.MessageNumber + " " + config.MessageText);
			}
			else if (text != null)
			{
				context.Response.Write(new ObscenityFilter().CheckStringReturnHTML(text));
			}
		}
	}

	/// <summary>
	/// Hosts the example folder as an ASP.NET application in this process and prints the answer
	/// to each query given on the command line.
	/// </summary>
	public class ExampleHost : MarshalByRefObject
	{
		public static ExampleHost Create(string applicationFolder)
		{
			return (ExampleHost)ApplicationHost.CreateApplicationHost(typeof(ExampleHost), "/", Path.GetFullPath(applicationFolder));
		}

		public string Process(string query)
		{
			StringWriter response = new StringWriter();
			HttpRuntime.ProcessRequest(new SimpleWorkerRequest("vault.axd", query, response));
			return response.ToString();
		}

		public static void Main(string[] args)
		{
			ExampleHost host = Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			foreach (string query in args)
			{
				Console.WriteLine(query + " => " + host.Process(query));
			}
		}
	}
}
