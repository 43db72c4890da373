/*
 * Loads Database.xml from persistent storage on Awake. On Start it shows the current artist's name
 * in upper case and colors six song containers, picking the color from each song element's first
 * attribute.
 */
using UnityEngine;
using System.Xml;
using UnityEngine.UI;

public class MenuCanciones : MonoBehaviour
{
    XmlDocument xmlDoc;
    public Image[] ContenedorColor;
    public Text _artista;
    public Material Material_Rojo;
    public Material Material_Verde;
    XmlNodeList cancionXML;
    XmlNodeList artistaXML;
    private void Awake()
    {
        xmlDoc = new XmlDocument();
        xmlDoc.Load(Application.persistentDataPath + "/Database.xml");
    }

    // Use this for initialization
    void Start()
    {
        artistaXML = xmlDoc.GetElementsByTagName("Artista_" + MenuEvents.ARTISTA);
        // The artist name is read from the element's second child node.
        _artista.text = artistaXML.Item(0).ChildNodes.Item(1).InnerText.ToUpper();
        // Exactly six songs per artist are assumed, so ContenedorColor needs at least six entries.
        for (int i = 0; i < 6; i++)
        {
            // For ARTISTA 3 and i 2 the tag is "Cancion3_2".
            cancionXML = xmlDoc.GetElementsByTagName("Cancion" + MenuEvents.ARTISTA + "_" + i);
            if (cancionXML.Item(0).Attributes.Item(0).Value == "1")
                ContenedorColor[i].color = new Color(0.2235294f, 0.6666667f, 0.2901961f);
            else
                ContenedorColor[i].color = new Color(0.2392157f, 0.7411765f, 0.7647059f);
        }
    }
}
