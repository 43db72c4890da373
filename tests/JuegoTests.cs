using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Drives the example's command runner; each test starts afresh with a new data folder (and so new
/// PlayerPrefs) and its own web service stand-in on loopback.
/// </summary>
public class JuegoTests : IDisposable
{
	/// <summary>
	/// The ANI the game sends: the country code 54 followed by the 1112345678 typed in the
	/// registration tests.
	/// </summary>
	const string Ani = "541112345678";
	/// <summary>
	/// The colour given to the right option and to a solved song's image.
	/// </summary>
	static readonly Color verde = new Color (0.2235294f, 0.6666667f, 0.2901961f);
	readonly ServicioWeb servicio = new ServicioWeb ();
	readonly StringWriter consola = new StringWriter ();

	public JuegoTests ()
	{
		// A new, empty folder for each test, so no PlayerPrefs or database copy carries over.
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		Console.SetOut (consola);
	}

	public void Dispose () => servicio.Dispose ();

	string Jugar (params string[] comandos)
	{
		string pantalla = Juego.Iniciar (servicio.host);
		foreach (string comando in comandos)
			pantalla = Juego.Ejecutar (comando);
		return pantalla;
	}

	/// <summary>
	/// Gives the first active component of the type with that name and throws if there is none.
	/// </summary>
	static T Buscar<T> (string nombre) where T : Component => Object.FindObjectsOfType<T> ().First (c => c.name == nombre);

	static XmlElement Cancion (int artista, int cancion)
	{
		XmlDocument doc = new XmlDocument ();
		// Reads the game's working copy, not the shipped Database.xml.
		doc.Load (Path.Combine (Application.persistentDataPath, "Database.xml"));
		return (XmlElement)doc.GetElementsByTagName ($"Cancion{artista}_{cancion}") [0];
	}

	[Fact]
	public void Arranque_BajaTerminosYPaises_YSinServicioNoFalla ()
	{
		Jugar ();
		Assert.StartsWith ("Al registrarte", MenuEvents.Terminos);
		Assert.Equal (3, MenuEvents.JSON [0].Count);

		// With the listener closed, every request fails; the restart must leave the terms null and
		// the country list empty without throwing.
		servicio.Dispose ();
		Assert.DoesNotContain ("Argentina", Jugar ("jugar", "paises", "terminos"));
		Assert.Null (MenuEvents.Terminos);
		Assert.Equal (0, MenuEvents.JSON [0].Count);
	}

	[Fact]
	public void Artistas_PrimeraVezCopiaLaBase_DespuesLeeLaCopia ()
	{
		string pantalla = Jugar ("jugar");
		Assert.Contains ("Nombre: LOS FAROLES", pantalla);
		Assert.Contains ("Porcentaje: 0%", pantalla);
		Assert.Contains ("Precio: 150 Pts", pantalla);
		Assert.Contains ("Puntos: 0 Pts", pantalla);

		string ruta = Path.Combine (Application.persistentDataPath, "Database.xml");
		File.WriteAllText (ruta, File.ReadAllText (ruta).Replace ("Los Faroles", "Copia Local"));
		Assert.Contains ("Nombre: COPIA LOCAL", Jugar ("jugar"));
	}

	[Theory]
	[InlineData (149, false)]
	[InlineData (150, true)]
	public void Artistas_ElSegundoSeAbreConCientoCincuentaPuntos (int puntos, bool abierto)
	{
		Jugar ();
		PlayerPrefs.SetInt ("score", puntos);
		Juego.Ejecutar ("jugar");
		// Artist items are named by index and the second costs 150, so at 149 its button stays
		// off, the tap is swallowed, and PLAY stays null as Iniciar cleared it.
		Assert.Equal (abierto, Buscar<Button> ("1").interactable);
		Juego.Ejecutar ("artista 1");
		Assert.Equal (abierto ? "MAREA ALTA" : null, MenuEvents.PLAY);
	}

	[Fact]
	public void Canciones_MuestranElArtistaYLasSeisSinResolver ()
	{
		Assert.Contains ("Artista: LOS FAROLES", Jugar ("jugar", "artista 0"));
		// In scene 2 the only active images are the six Cancion images, all in the unsolved teal.
		Assert.All (Object.FindObjectsOfType<Image> (), i => Assert.Equal (new Color (0.2392157f, 0.7411765f, 0.7647059f), i.color));
	}

	[Fact]
	public void Cancion_SuenaMientrasElDialGira_YVolverLaCalla ()
	{
		string pantalla = Jugar ("jugar", "artista 0", "cancion 2");
		Assert.Contains ("CancionNumero: CANCIÓN 03", pantalla);
		Assert.Contains ("NombreArtista: LOS FAROLES", pantalla);
		Assert.Contains ("Puntos: 0 Pts", pantalla);
		AudioSource audio = Object.FindObjectOfType<PlayManager> ().GetComponent<AudioSource> ();
		Assert.True (audio.isPlaying);
		Assert.Equal ("LOS FAROLES 2", audio.clip.name);

		// Nine seconds is 450 frames: the dial is still turning and Play is off; by ten seconds
		// the clip has stopped and Play is back on.
		Juego.Ejecutar ("esperar 9");
		Assert.InRange (Buscar<Transform> ("Dial").rotation.angle, -280, -250);
		Assert.False (Buscar<Button> ("Play").interactable);
		Juego.Ejecutar ("esperar 1");
		Assert.True (Buscar<Button> ("Play").interactable);
		Assert.False (audio.isPlaying);

		Juego.Ejecutar ("play");
		Assert.True (audio.isPlaying);
		Juego.Ejecutar ("volver");
		Assert.False (audio.isPlaying);
	}

	[Fact]
	public void Cancion_ElBotonFinishMuestraSiempreElTituloCorrecto ()
	{
		Jugar ("jugar", "artista 0");
		// Twelve loads of the same song; each time exactly one option must carry Finish and show
		// that song's titulo.
		for (int i = 0; i < 12; i++) {
			Juego.Ejecutar ("cancion 1");
			RespuestasEvents correcta = Object.FindObjectsOfType<RespuestasEvents> ().Single (r => r.tag == "Finish");
			Assert.Equal (Cancion (0, 1).GetAttribute ("titulo"), correcta.transform.GetChild (0).GetComponent<Text> ().text);
			Juego.Ejecutar ("volver");
		}
	}

	[Fact]
	public void Respuesta_LaCorrectaGuardaYSuma_LaIncorrectaSeApaga ()
	{
		Jugar ("jugar", "artista 0", "cancion 2");
		RespuestasEvents[] opciones = Object.FindObjectsOfType<RespuestasEvents> ();
		RespuestasEvents buena = opciones.Single (o => o.tag == "Finish"), mala = opciones.First (o => o.tag != "Finish");
		// Option objects are named by letter, so a name is a valid opcion argument.
		Juego.Ejecutar ("opcion " + mala.name);
		Assert.False (mala.GetComponent<Button> ().interactable);
		Assert.Equal ("0", Cancion (0, 2).GetAttribute ("resuelta"));

		Juego.Ejecutar ("opcion " + buena.name);
		Assert.Equal ("1", Cancion (0, 2).GetAttribute ("resuelta"));
		Assert.Equal ("1", ((XmlElement)Cancion (0, 2).ParentNode).GetAttribute ("resueltas"));
		Assert.Equal (25, PlayerPrefs.GetInt ("score"));
		Assert.All (opciones, o => Assert.False (o.GetComponent<Button> ().interactable));
		Assert.Equal (verde, buena.GetComponent<Image> ().color);

		Juego.Ejecutar ("volver");
		Assert.Equal (verde, Buscar<Image> ("Cancion2").color);
		Juego.Ejecutar ("cancion 2");
		Assert.All (Object.FindObjectsOfType<RespuestasEvents> (), o => Assert.False (o.GetComponent<Button> ().interactable));
		Assert.Equal (verde, Object.FindObjectsOfType<RespuestasEvents> ().Single (o => o.tag == "Finish").GetComponent<Image> ().color);
		Juego.Ejecutar ("volver");
		string pantalla = Juego.Ejecutar ("volver");
		// One of six songs solved is 16.67%, shown truncated as 16%; the needle's -46.67 is one
		// sixth of -280.
		Assert.Contains ("Porcentaje: 16%", pantalla);
		Assert.Contains ("Puntos: 25 Pts", pantalla);
		Assert.Equal (-46.67, Buscar<Transform> ("Aguja").rotation.angle, 2);
	}

	[Fact]
	public void SiguienteYAnterior_DanLaVueltaEntreSeisYUno ()
	{
		Jugar ("jugar", "artista 0", "cancion 5");
		Assert.Contains ("CANCIÓN 01", Juego.Ejecutar ("siguiente"));
		Assert.Equal ("animPlay", Object.FindObjectOfType<Animator> ().state);
		Assert.Contains ("CANCIÓN 06", Juego.Ejecutar ("anterior"));
		Assert.Equal ("animPlay2", Object.FindObjectOfType<Animator> ().state);
	}

	[Fact]
	public void Registro_PaisNumeroEIngresar_PidenElCodigo ()
	{
		Jugar ("jugar");
		ContentListPaises paises = Object.FindObjectOfType<ContentListPaises> ();
		paises.itemPrefabPais.GetComponent<RectTransform> ().offsetMax = paises.ListaPaises.GetComponent<RectTransform> ().offsetMax = new Vector2 (100, 20);
		Juego.Ejecutar ("paises");
		Assert.Equal (60, paises.ListaPaises.GetComponent<RectTransform> ().rect.height);
		string pantalla = Juego.Ejecutar ("pais 0");
		Assert.Contains ("PaisElegido: Argentina", pantalla);
		Assert.Contains ("CodigoPais: +54", pantalla);
		Assert.True (Buscar<Button> ("Ingresar").interactable);

		Juego.Ejecutar ("numero 1112345678");
		Juego.Ejecutar ("ingresar");
		// The Android call and the service's SMS line both carry 2020, taken from the chosen
		// country's data; Claro is the carrier the game sent.
		Assert.Contains ("setSender(2020)", consola.ToString ());
		Assert.Contains ($"SMS to {Ani} (Claro) from 2020", consola.ToString ());
		Assert.False (Object.FindObjectOfType<ContentList> ().popUp.activeSelf);
	}

	/// <summary>
	/// Three of the four combinations; only a paid number with the right code should be stored.
	/// </summary>
	[Theory]
	[InlineData (true, true)]
	[InlineData (false, true)]
	[InlineData (true, false)]
	public void Codigo_SoloPagadoYCorrectoGuardaElNumero (bool pagado, bool correcto)
	{
		Jugar ("jugar", "paises", "pais 0", "numero 1112345678", "ingresar");
		if (pagado)
			servicio.pagados.Add (Ani);
		// "0000" can never match, because the service makes codes from 1000 to 9999.
		Juego.Ejecutar ("sms " + (correcto ? servicio.codigos [Ani] : "0000"));
		// Entering an artist and coming back rebuilds the list; the popup is expected again only
		// when no number was stored, and a ws4 visit only when one was.
		Juego.Ejecutar ("artista 0");
		Juego.Ejecutar ("volver");
		bool registrado = pagado && correcto;
		Assert.Equal (registrado ? Ani : "", PlayerPrefs.GetString ("numeroReal"));
		Assert.Equal (!registrado, Object.FindObjectOfType<ContentList> ().popUp.activeSelf);
		Assert.Equal (registrado, servicio.visitas.Contains (Ani));
	}

	[Fact]
	public void Terminos_SeMuestranYSeAbreElEnlace ()
	{
		// The '*' in the service's text appears as a blank line in the shown terms.
		Assert.Contains ("Terminos: Al registrarte aceptas recibir un SMS con tu código.\n\nLa suscripción", Jugar ("jugar", "paises", "pais 0", "terminos"));
		Assert.Contains ("OpenURL http://www.terms-host.example/terminos/", consola.ToString ());
	}

	[Fact]
	public void Navegacion_JugarVolverToqueYSalir ()
	{
		Assert.StartsWith ("== escena 1 ==", Jugar ("jugar"));
		// The tap on jugar played the touch sound through Background's AudioSource.
		Assert.True (Buscar<AudioSource> ("Background").isPlaying);
		Assert.StartsWith ("== escena 2 ==", Juego.Ejecutar ("artista 0"));
		Assert.StartsWith ("== escena 1 ==", Juego.Ejecutar ("volver"));
		Juego.Ejecutar ("salir");
		Assert.True (Application.quitting);
	}
}
