/*
 * Keeps one object alive across scene loads and holds static state shared by other scripts: the
 * chosen artist, song and play name, the terms text, and the country list JSON. Start checks
 * connectivity, and on either result downloads the country list into JSON. SegundoLlamado saves
 * country, number and operator to PlayerPrefs before calling ws2, and TercerLlamado later reads
 * that number for ws3. A "0" answer from ws3 copies the number to numeroReal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using UnityEngine.SocialPlatforms;

public class MenuEvents : MonoBehaviour
{

    public static int ARTISTA;
    public static int CANCION;
    public static string PLAY;
    public static string Terminos;
    public static bool SUSBCRITO;
    /// <summary>
    /// Base address to which each ws*.php endpoint is appended.
    /// </summary>
    public readonly string url = "http://203.0.113.10/ws/";
    public AsyncOperation loadOp;
    public Text Puntos;

    /// <summary>
    /// Element 0 holds the country list indexed by ContentListPaises.
    /// </summary>
    public static JSONObject JSON;
    void Start()
    {
        SUSBCRITO = false;
        DontDestroyOnLoad(gameObject);
        // The callback ignores isConnected, so Download starts on both results.
        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            StartCoroutine(Download());
        }));
    }

    public void LoadLevel(int levelIndex)
    {
        Application.LoadLevel(levelIndex);

        // The score label is only updated when one is assigned.
        if (Puntos)
            Puntos.text = PlayerPrefs.GetInt("score").ToString();
    }

    public void ExitApplication()
    {
        print("Exit");
        Application.Quit();
    }

    public void PlayName(Text nombrePlay)
    {
        PLAY = nombrePlay.text;
    }

    public void changeArtista(GameObject artistaID)
    {
        // The artist index comes from the GameObject's name, which must parse as an integer or
        // int.Parse throws.
        ARTISTA = int.Parse(artistaID.name);
    }
    public void changeCancion(int CancionID)
    {
        CANCION = CancionID;
    }

    public void loadSceneLoading(int scene)
    {

        loadOp = Application.LoadLevelAsync(scene);

    }
    public void PlayTouch()
    {
        // Plays the AudioSource on the first object found with this object's name.
        GameObject.Find(name).GetComponent<AudioSource>().Play();
    }

    private JSONObject JSONWS3;

    IEnumerator Download()
    {
        WWW www = new WWW(url + "ws1.php?AppKey=1234");
        yield return www;
        // On a request error the JSONObject is built from an empty string instead of the response.
        JSON = new JSONObject(www.error == null ? www.text : string.Empty);
    }

    public void SegundoLlamado(string Pais, string Nro, string Op)
    {
        // Stored before the request because Download2 and Download3 read these PlayerPrefs keys.
        PlayerPrefs.SetString("pais", Pais);
        PlayerPrefs.SetString("numero", Nro);
        PlayerPrefs.SetString("operador", Op);

        StartCoroutine(Download2());
    }

    IEnumerator Download2()
    {
        WWW www = new WWW(url + "ws2.php?AppKey=" + 1234 + "&Pais=" + WWW.EscapeURL(PlayerPrefs.GetString("pais")) + "&ANI=" + WWW.EscapeURL(PlayerPrefs.GetString("numero")) + "&Carrier=" + WWW.EscapeURL(PlayerPrefs.GetString("operador")));
        yield return www;
    }

    public void TercerLlamado(string code)
    {
        StartCoroutine(Download3(code));
    }

    IEnumerator Download3(string code)
    {
        WWW www = new WWW(url + "ws3.php?ANI=" + WWW.EscapeURL(PlayerPrefs.GetString("numero")) + "&CodigoRecibido=" + WWW.EscapeURL(code));
        yield return www;
        JSONWS3 = new JSONObject(www.text);

        // Accepts "0" whether or not the value is quoted.
        if (JSONWS3[0].ToString().Replace("\"", string.Empty) == "0" || JSONWS3[0].ToString() == "0" || JSONWS3[0].ToString() == "\"0\"")
        {
            string numero = PlayerPrefs.GetString("numero");
            PlayerPrefs.SetString("numeroReal", PlayerPrefs.GetString("numero"));
        }
    }

    IEnumerator checkInternetConnection(Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;

        if (www.error != null)
            action(false);
        else
        {
            // The callback runs before the terms request, so the list download and the terms fetch
            // proceed together.
            action(true);
            WWW wwwTyC = new WWW("http://terms-host.example/ws/wsterminos.php");
            yield return wwwTyC;
            // Quotes are removed and each "*" becomes a blank line.
            Terminos = wwwTyC.text.Replace("\"", string.Empty).Replace("*", "\n\n");
        }
    }

    public void ActualizarTerminos(Text terminos)
    {
        if (Terminos != string.Empty)
        {
            terminos.text = Terminos;
        }
    }
}
