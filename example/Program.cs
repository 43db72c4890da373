// The Unity player's part: starts the web service stand-in, builds the game's four scenes with just the
// objects that the scripts look up or bind, and turns typed commands into the taps of their buttons.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the four scene builders, the command runner and the screen printer. escena tells which
/// builder ran last, and the commands that belong to one scene check it.
/// </summary>
public static class Juego
{
	/// <summary>
	/// Set by each scene builder when the engine runs it, so it names the most recently loaded
	/// scene, 0 to 3.
	/// </summary>
	static int escena;

	public static void Main ()
	{
		using ServicioWeb servicio = new ServicioWeb ();
		// Data goes under the user's local application data folder, so PlayerPrefs and the game's
		// database copy outlive the process; the folder exists before anything writes there.
		Application.persistentDataPath = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "quiz-musical");
		Directory.CreateDirectory (Application.persistentDataPath);
		Console.Write (Iniciar (servicio.host));
		string linea;
		while (!Application.quitting && (linea = Console.ReadLine ()) != null)
			Console.Write (Ejecutar (linea));
	}

	/// <summary>
	/// A fresh start, as a new process would make: the scripts' static fields cleared, every address
	/// pointed at host, the scenes registered and scene 0 loaded.
	/// </summary>
	public static string Iniciar (string host)
	{
		// Every static field of the game scripts' assembly that is neither const nor readonly is
		// set to null, which gives value-type fields their default, so a second Iniciar in one
		// process (as the tests do) starts clean.
		foreach (Type tipo in typeof (MenuEvents).Assembly.GetTypes ())
			foreach (FieldInfo campo in tipo.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where (f => !f.IsLiteral && !f.IsInitOnly))
				campo.SetValue (null, null);
		// Reset also empties the scene table and any pending load, so the builders are registered
		// after it; LoadLevel only marks scene 0 pending.
		Engine.Reset ();
		WWW.host = host;
		Engine.scenes [0] = Menu;
		Engine.scenes [1] = Artistas;
		Engine.scenes [2] = Canciones;
		Engine.scenes [3] = Cancion;
		Application.LoadLevel (0);
		// One simulated second is 50 frames of 0.02 s: the first frame builds and wakes the menu,
		// and the rest let its Start, coroutines and repeated invokes run before the screen is
		// printed.
		Engine.Run (1);
		return Pantalla ();
	}

	/// <summary>Runs one command, then one simulated second of frames (esperar: its own), and gives the screen.</summary>
	public static string Ejecutar (string linea)
	{
		// Splits at the first space only, so "numero 1112345678" keeps its argument whole; with no
		// argument arg is "".
		string[] partes = linea.Trim ().Split (' ', 2);
		string arg = partes.Length > 1 ? partes [1].Trim () : "";
		// A non-numeric argument becomes -1, which fails every index guard below and falls to the
		// default case.
		int n = int.TryParse (arg, out int valor) ? valor : -1;
		float segundos = 1;
		// Each lookup gives null when the current scene has no such component; the guards test
		// these through the engine's bool conversion before use.
		MenuEvents menu = Object.FindObjectOfType<MenuEvents> ();
		ContentList lista = Object.FindObjectOfType<ContentList> ();
		ContentListPaises paises = Object.FindObjectOfType<ContentListPaises> ();
		AnimacionPlay play = Object.FindObjectOfType<AnimacionPlay> ();
		// A command whose guard fails reaches default and returns at once, running no frames.
		switch (partes [0]) {
		case "jugar" when escena == 0:
			Tocar (null, () => menu.loadSceneLoading (1));
			break;
		// The tap goes through the item's Button, so a locked artist does nothing. GetChild(1) is
		// the Nombre text, by the child order Dial, Nombre, Candado built in Artistas.
		case "artista" when lista && n >= 0 && n < lista.transform.childCount:
			Transform item = lista.transform.GetChild (n);
			Tocar (item.GetComponent<Button> (), () => {
				menu.changeArtista (item.gameObject);
				menu.PlayName (item.GetChild (1).GetComponent<Text> ());
				menu.LoadLevel (2);
			});
			break;
		case "cancion" when escena == 2 && n >= 0 && n < 6:
			Tocar (null, () => {
				menu.changeCancion (n);
				menu.LoadLevel (3);
			});
			break;
		case "play" when play:
			Tocar (play.GetComponent<Button> (), play.RielPlay);
			break;
		// A, B or C picks opcionA, opcionB or opcionC; each text's parent is the option object
		// holding RespuestasEvents and the Button, so an option already switched off ignores the
		// tap.
		case "opcion" when play && arg.Length == 1 && "ABC".Contains (arg):
			RespuestasEvents opcion = new[] { play.opcionA, play.opcionB, play.opcionC } ["ABC".IndexOf (arg)].transform.parent.GetComponent<RespuestasEvents> ();
			Tocar (opcion.GetComponent<Button> (), opcion.Responder);
			break;
		case "anterior" when play:
			Tocar (null, () => play.buttonNext (0));
			break;
		case "siguiente" when play:
			Tocar (null, () => play.buttonNext (1));
			break;
		// Both volver cases share a label and this one is tried first: in the song scene it stops
		// the music and goes to scene 2, and only without AnimacionPlay does scene 2 go back to
		// scene 1.
		case "volver" when play:
			Tocar (null, () => {
				play.StopMusic ();
				menu.LoadLevel (2);
			});
			break;
		case "volver" when escena == 2:
			Tocar (null, () => menu.LoadLevel (1));
			break;
		case "paises" when paises:
			Tocar (null, () => {
				// ScrollPaises is built inactive, so it is switched on before the list is filled.
				paises.ListaPaises.transform.parent.gameObject.SetActive (true);
				paises.MostrarListaPaises ();
			});
			break;
		// Takes the last active child of ListaPaises with that name, so with duplicate names the
		// latest one added wins.
		case "pais" when paises && paises.ListaPaises.transform.Cast<Transform> ().LastOrDefault (t => t.gameObject.activeInHierarchy && t.name == arg) is Transform pais:
			ButtonListPaises botonPais = pais.GetComponent<ButtonListPaises> ();
			Tocar (pais.GetComponent<Button> (), () => {
				botonPais.Click (pais.GetChild (0).GetComponent<Text> ());
				botonPais.ActivarIngresar ();
				botonPais.ButtonPais ();
			});
			break;
		// Typing is not a tap: the text is set directly and only while the Numero field is shown.
		case "numero" when paises && paises.txtNumero.gameObject.activeInHierarchy:
			paises.txtNumero.text = arg;
			break;
		case "ingresar" when paises:
			// Ingresar is built switched off, so this does nothing until choosing a country has
			// switched it on.
			Tocar (GameObject.Find ("Ingresar").GetComponent<Button> (), paises.IngresarButton);
			break;
		case "sms":
			// Calls the code check directly, with no button and no touch sound.
			menu.TercerLlamado (arg);
			break;
		case "terminos" when paises:
			Tocar (null, () => {
				menu.ActualizarTerminos (paises.transform.parent.GetChild (4).GetComponent<Text> ());
				paises.Terminos ();
			});
			break;
		// Parses with the invariant culture, so "esperar 0.5" works under any locale; the parsed
		// value replaces the default one second, e.g. 9 runs 450 frames.
		case "esperar" when float.TryParse (arg, NumberStyles.Float, CultureInfo.InvariantCulture, out segundos):
			break;
		case "salir":
			// In the artist scene the list's exit is used; otherwise the menu's.
			Tocar (null, lista ? lista.ExitApplication : menu.ExitApplication);
			break;
		default:
			return "? " + linea + "\n";
		}
		Engine.Run (segundos);
		return Pantalla ();
	}

	// A tap does nothing on a button that is off, and plays the touch sound.
	static void Tocar (Button boton, Action accion)
	{
		// A null button means there is no Button to check; a button that exists but is off
		// swallows the tap, sound included.
		if (boton && !boton.interactable)
			return;
		Object.FindObjectOfType<MenuEvents> ().PlayTouch ();
		accion ();
	}

	static string Pantalla ()
	{
		StringBuilder pantalla = new StringBuilder ($"== escena {escena} ==\n");
		// Only components on active objects are listed, in creation order; each goes through the
		// first arm its type matches, and components with nothing to show give null.
		foreach (Component c in Object.FindObjectsOfType<Component> ()) {
			string linea = c switch {
				Text t => $"{t.name}: {t.text}",
				Button b when !b.interactable => $"{b.name} [off]",
				Image i when !i.color.Equals (Color.white) => $"{i.name} #{(int)(i.color.r * 255):X2}{(int)(i.color.g * 255):X2}{(int)(i.color.b * 255):X2}",
				Transform r when r.rotation.angle != 0 => $"{r.name} {r.rotation.angle}°",
				AudioSource a when a.isPlaying => $"{a.name} ♪ {a.clip.name}",
				Animator a => $"{a.name} > {a.state}",
				_ => null
			};
			if (linea != null)
				pantalla.AppendLine (linea);
		}
		return pantalla.ToString ();
	}

	static GameObject Nuevo (string nombre, GameObject padre, bool activo = true)
	{
		GameObject g = new GameObject (nombre);
		g.transform.SetParent (padre?.transform, false);
		// Scene builders run while the engine is building, so this does not wake the object; the
		// engine wakes the active roots after the build.
		g.SetActive (activo);
		return g;
	}

	static Text Texto (string nombre, GameObject padre, bool activo = true)
	{
		return Nuevo (nombre, padre, activo).AddComponent<Text> ();
	}

	static void Menu ()
	{
		escena = 0;
		GameObject fondo = Nuevo ("Background", null);
		fondo.AddComponent<MenuEvents> ();
		fondo.AddComponent<AudioSource> ().clip = new AudioClip { name = "touch" };
	}

	static void Artistas ()
	{
		escena = 1;
		// Prefabs is an inactive root, so the templates under it are never found, printed or
		// woken; only copies made from them appear.
		GameObject prefabs = Nuevo ("Prefabs", null, false);
		GameObject item = Nuevo ("Artista", prefabs);
		item.AddComponent<Image> ();
		item.AddComponent<Button> ().interactable = false;
		GameObject dial = Nuevo ("Dial", item);
		Nuevo ("Fondo", dial);
		Nuevo ("Aguja", dial);
		Texto ("Porcentaje", dial);
		Texto ("Nombre", item);
		Texto ("Precio", Nuevo ("Candado", item));
		GameObject itemPais = Nuevo ("Pais", prefabs);
		itemPais.AddComponent<Button> ();
		itemPais.AddComponent<ButtonListPaises> ();
		Texto ("Nombre", itemPais);

		GameObject scroll = Nuevo ("Scroll", null);
		scroll.AddComponent<ScrollRect> ();
		ContentList lista = Nuevo ("Lista", scroll).AddComponent<ContentList> ();
		lista.itemPrefab = item;
		lista.Puntos = Texto ("Puntos", null);
		// Read from the program folder at each build; the tests show that the game then works on a
		// copy in persistentDataPath.
		lista.archivoXML = new TextAsset (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Database.xml")));
		// The popup's children: 0 the country picker, 1 the code, 2 the number, 3 Ingresar, 4 the terms.
		lista.popUp = Nuevo ("PopUp", null);
		ContentListPaises paises = Nuevo ("Paises", lista.popUp).AddComponent<ContentListPaises> ();
		paises.itemPrefabPais = itemPais;
		Texto ("PaisElegido", paises.gameObject).text = "ELIGE TU PAÍS";
		GameObject scrollPaises = Nuevo ("ScrollPaises", paises.gameObject, false);
		scrollPaises.AddComponent<ScrollRect> ();
		paises.ListaPaises = Nuevo ("ListaPaises", scrollPaises);
		paises.txtCodeCountry = Texto ("CodigoPais", lista.popUp);
		paises.txtNumero = Texto ("Numero", lista.popUp, false);
		Nuevo ("Ingresar", lista.popUp).AddComponent<Button> ().interactable = false;
		Texto ("Terminos", lista.popUp, false);
	}

	static void Canciones ()
	{
		escena = 2;
		MenuCanciones canciones = Nuevo ("Canciones", null).AddComponent<MenuCanciones> ();
		canciones._artista = Texto ("Artista", null);
		canciones.ContenedorColor = Enumerable.Range (0, 6).Select (i => Nuevo ("Cancion" + i, null).AddComponent<Image> ()).ToArray ();
	}

	static void Cancion ()
	{
		escena = 3;
		// The Plays template sits under another inactive Prefabs root, so only a copy of it plays.
		GameObject plays = Nuevo ("Plays", Nuevo ("Prefabs", null, false));
		plays.AddComponent<AudioSource> ();
		// Clips are named after the chosen artist and the index, e.g. "LOS FAROLES 2", so
		// MenuEvents.PLAY must be set before this scene builds.
		plays.AddComponent<PlayManager> ().canciones = Enumerable.Range (0, 6).Select (i => new AudioClip { name = MenuEvents.PLAY + " " + i }).ToArray ();
		// Registered under the name the script loads, "Plays/" plus the artist; Engine.Reset is
		// what empties the table.
		Resources.assets ["Plays/" + MenuEvents.PLAY] = plays;

		GameObject boton = Nuevo ("Play", null);
		boton.AddComponent<Button> ();
		boton.AddComponent<Animator> ();
		AnimacionPlay play = boton.AddComponent<AnimacionPlay> ();
		play.handle = Nuevo ("Dial", null);
		play.cancionNumero = Texto ("CancionNumero", null);
		play.NombreArtista = Texto ("NombreArtista", null);
		play.Puntos = Texto ("Puntos", null);
		GameObject opciones = Nuevo ("Opciones", null);
		// Options are objects named A, B and C, each with a Text child named opcionA, opcionB or
		// opcionC; the letters are what the opcion command and the tests pass.
		Text[] textos = "ABC".Select (letra => {
			GameObject opcion = Nuevo (letra.ToString (), opciones);
			opcion.AddComponent<Image> ();
			opcion.AddComponent<Button> ();
			opcion.AddComponent<RespuestasEvents> ();
			return Texto ("opcion" + letra, opcion);
		}).ToArray ();
		play.opcionA = textos [0];
		play.opcionB = textos [1];
		play.opcionC = textos [2];
	}
}
