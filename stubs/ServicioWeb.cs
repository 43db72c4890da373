// Stand-in for the game's web service (wsterminos.php, ws1.php to ws4.php and the connectivity check):
// an HttpListener on a free loopback port, routed by path. ws3 is billing: it answers unpaid, and only
// a test's own call may add a number to pagados.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class ServicioWeb : IDisposable
{
	public readonly string host;
	/// <summary>The last code made for each ANI.</summary>
	public readonly Dictionary<string, string> codigos = new Dictionary<string, string> ();
	public readonly HashSet<string> pagados = new HashSet<string> ();
	/// <summary>The ANIs of the visits that ws4 recorded.</summary>
	public readonly List<string> visitas = new List<string> ();
	readonly HttpListener listener = new HttpListener ();
	readonly string paises = File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "paises.json"));
	readonly JsonElement listaPaises;

	public ServicioWeb ()
	{
		TcpListener libre = new TcpListener (IPAddress.Loopback, 0);
		libre.Start ();
		host = "http://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port;
		libre.Stop ();
		listaPaises = JsonDocument.Parse (paises).RootElement [0];
		listener.Prefixes.Add (host + "/");
		listener.Start ();
		new Thread (Atender) { IsBackground = true }.Start ();
	}

	void Atender ()
	{
		while (listener.IsListening) {
			HttpListenerContext ctx;
			try {
				ctx = listener.GetContext ();
			} catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) {
				return;
			}
			var q = ctx.Request.QueryString;
			string respuesta = "";
			switch (ctx.Request.Url.AbsolutePath) {
			case "/":
				break;
			case "/ws/wsterminos.php":
				respuesta = "\"Al registrarte aceptas recibir un SMS con tu código.*La suscripción se cobra según tu operador.\"";
				break;
			case "/ws/ws1.php":
				respuesta = paises;
				break;
			case "/ws/ws2.php":
				codigos [q ["ANI"]] = System.Random.Shared.Next (1000, 10000).ToString ();
				JsonElement pais = listaPaises.EnumerateArray ().First (p => p [0].GetString () == q ["Pais"]);
				Console.WriteLine ($"SMS to {q ["ANI"]} ({q ["Carrier"]}) from {pais [4] [0]}: code {codigos [q ["ANI"]]}");
				break;
			case "/ws/ws3.php":
				bool valido = codigos.GetValueOrDefault (q ["ANI"] ?? "") == q ["CodigoRecibido"] && pagados.Contains (q ["ANI"]);
				respuesta = valido ? "[\"0\"]" : "[\"1\"]";
				break;
			case "/service/ws/music/ws4.php":
				visitas.Add (q ["ANI"]);
				break;
			default:
				ctx.Response.StatusCode = 404;
				break;
			}
			byte[] cuerpo = Encoding.UTF8.GetBytes (respuesta);
			ctx.Response.OutputStream.Write (cuerpo, 0, cuerpo.Length);
			ctx.Response.Close ();
		}
	}

	public void Dispose () => listener.Close ();
}
