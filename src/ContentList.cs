/*
 * Builds the scrollable artist list. Awake reads Database.xml into one dictionary per artist,
 * copying the bundled TextAsset to persistent storage on first run. Start sizes the content area
 * and adds one item per artist showing a progress dial, name, image and a score-based lock. It
 * then shows the popup when no number is stored, and otherwise sends a web request.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ContentList : MonoBehaviour
{
    public GameObject itemPrefab;
	public MenuEvents BackgroundPrefab;
	public Text Puntos;
	GameObject handle;
	public GameObject popUp;

	float rotacion;
    int itemCount = 10;
    int columnCount = 1;
	float porcentajeTotal;
	public TextAsset archivoXML;
    List<Dictionary<string, string>> artistasDic = new List<Dictionary<string, string>>();
	Dictionary<string, string> artista;
	int totalArtistas;

    private void ReadItems()
    {
		XmlDocument xmlDoc= new XmlDocument();
			// On first run the bundled XML is saved to persistent storage, so AnimacionPlay edits
			// and reloads that copy from then on.
			if(File.Exists(Application.persistentDataPath+"/Database.xml")){
				xmlDoc.Load (Application.persistentDataPath+"/Database.xml");
			}else{
				xmlDoc.LoadXml (archivoXML.text);
				xmlDoc.Save (Application.persistentDataPath+"/Database.xml");
			}
		XmlNodeList artistasXML=xmlDoc.GetElementsByTagName("Artistas");
		// Only the first Artistas element is counted, and Awake uses this count as the number of
		// list items.
		totalArtistas=artistasXML.Item(0).ChildNodes.Count;

		foreach (XmlNode artistaXML in artistasXML) {
			XmlNodeList artistaNodeList=artistaXML.ChildNodes;

			foreach(XmlNode artistaNode in artistaNodeList){
				XmlNodeList childArtistaNode= artistaNode.ChildNodes;
				
				// Start later reads idImage, name, totalResueltas and totalCanciones from each
				// dictionary, so every artist node needs idImage, name and Canciones children.
				artista=new Dictionary<string, string>();

				foreach (XmlNode cArtistaNode in childArtistaNode){
					switch (cArtistaNode.Name) {
					case "idImage":
						artista.Add ("idImage", cArtistaNode.InnerText);
						break;
					case "name":
						artista.Add ("name", cArtistaNode.InnerText);
						break;
					case "Canciones":
						// By position, the first attribute is read as the total number of songs
						// and the second as the number solved.
						artista.Add ("totalCanciones", cArtistaNode.Attributes [0].Value);
						artista.Add ("totalResueltas", cArtistaNode.Attributes [1].Value);
						break;
					}
				}

				artistasDic.Add(artista);



			}
		}

    }

    void Awake()
    {
        ReadItems();
        itemCount = totalArtistas;
    }

	void Start()
	{
		RectTransform itemRectTransform = itemPrefab.GetComponent<RectTransform>();
		RectTransform containerRectTransform = gameObject.GetComponent<RectTransform>();

		// calculate the width and height of each child item.
		float width = containerRectTransform.rect.width / columnCount;
		// Keeps the item's aspect ratio at column width. For example, a 600 wide container and a
		// 300x200 prefab give a ratio of 2 and a height of 400.
		var ratio = width / itemRectTransform.rect.width;
		float height = itemRectTransform.rect.height * ratio;
		int rowCount= itemCount / columnCount;

		// Adds a row for a partly filled last row. With one column the remainder is always 0.
		if (itemCount % rowCount > 0)
			rowCount++;

		float scrollHeight = height * rowCount;	

		// Centres the content rect vertically and makes it tall enough for all rows.
		containerRectTransform.offsetMin = new Vector2 (containerRectTransform.offsetMin.x, -scrollHeight/2); //modifica el area de scrool
		containerRectTransform.offsetMax = new Vector2 (containerRectTransform.offsetMax.x, scrollHeight/2);
		int j = 0;

		for (int i = 0; i < itemCount; i++)
		{
			// j is the one-based row number, so y below is that row's bottom edge measured down
			// from the container top.
			if (i % columnCount == 0)
				j++;

			// create a new item, name it, and set the parent
			GameObject newItem = Instantiate(itemPrefab);
			newItem.name = i.ToString();
			newItem.transform.SetParent(gameObject.transform, false);

			// move and size the new item
			RectTransform rectTransform = newItem.GetComponent<RectTransform>();


			var dict= artistasDic[i];

			// For example, 3 of 6 solved gives 50%, a 140 degree turn. The handle rotates
			// negatively over the same 0 to 280 range that AnimacionPlay sweeps.
			porcentajeTotal=float.Parse(dict["totalResueltas"],System.Globalization.CultureInfo.InvariantCulture)/float.Parse(dict["totalCanciones"],System.Globalization.CultureInfo.InvariantCulture)*100;
			rotacion=porcentajeTotal*280/100;
			handle=newItem.transform.GetChild(0).GetChild(1).gameObject;
			handle.transform.rotation=Quaternion.AngleAxis(-rotacion,Vector3.forward);

			// The cast truncates, so 33.3 shows as "33%".
			newItem.transform.GetChild(0).GetChild(2).GetComponent<Text>().text=((int)porcentajeTotal).ToString()+"%";
			newItem.transform.GetChild(1).GetComponent<Text>().text=dict["name"].ToUpper();
			newItem.GetComponent<Image>().sprite=Resources.Load<Sprite>("Images/Artistas/"+dict["idImage"]);


			if (MenuEvents.SUSBCRITO) {
				newItem.transform.GetChild (2).gameObject.SetActive (false);
				newItem.GetComponent<Button> ().interactable = true;
			} else {
				// Artist i unlocks at i*150 points, so item 0 is always open and item 2 needs 300.
				// A locked item shows that threshold on its overlay.
				if(PlayerPrefs.GetInt ("score") >= i * 150){
					newItem.transform.GetChild (2).gameObject.SetActive (false);
					newItem.GetComponent<Button> ().interactable = true;
				}else{
					newItem.transform.GetChild (2).GetChild(0).GetComponent<Text>().text=(i * 150).ToString()+" Pts";
				}
			}


			float x = -containerRectTransform.rect.width / 2 + width * (i % columnCount);
			float y = containerRectTransform.rect.height / 2 - height * j;
			rectTransform.offsetMin = new Vector2(x, y);

			x = rectTransform.offsetMin.x + width;
			y = rectTransform.offsetMin.y + height;
			rectTransform.offsetMax = new Vector2(x, y);

			Puntos.text= PlayerPrefs.GetInt ("score").ToString()+" Pts";

		
	}

		// Scrolls the list back to its top.
		gameObject.transform.parent.GetComponent<ScrollRect> ().verticalNormalizedPosition = 1;//LO CORRE AL PRIMER POPUP

		//VALIDACION POPUP
		if(PlayerPrefs.GetString("numeroReal")=="0" || PlayerPrefs.GetString("numeroReal")==null || PlayerPrefs.GetString("numeroReal")==String.Empty){

		      popUp.SetActive (true);
		}else{
			popUp.SetActive(false);
			// Sends the stored number as the ANI query parameter along with the app key.
			WWW www = new WWW
					(
							"http://203.0.113.10/service/ws/music/ws4.php?ANI="
							+PlayerPrefs.GetString("numeroReal")
							+"&AppKey="
							+"APP_KEY_PLACEHOLDER"
					);
		}

	}
	public void ExitApplication()
	{
		Application.Quit ();
	}
}
