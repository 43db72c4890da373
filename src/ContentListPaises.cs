/*
 * Builds a scrollable country list from the shared JSON that MenuEvents downloads, then handles
 * country picking and number submission. MostrarListaPaises must run after MenuEvents.JSON has
 * loaded: it sizes the container for every entry of JSON[0] and creates one item per entry, named
 * by its index. The handlers CargarCodeCountry and IngresarButton turn this object's own name back
 * into that index. So they only work on a component whose GameObject name is a valid integer
 * index. IngresarButton passes the operator short code to an Android Java class, hands country,
 * number and operator to MenuEvents, and hides the parent panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ContentListPaises : MonoBehaviour
{
    public GameObject ListaPaises, ListaCarrier;
    public GameObject itemPrefabPais;
    public Text txtCodeCountry;
    public Text txtNumero;
    public string ShorCode;

    private AndroidJavaClass androidClass;
    private AndroidJavaObject activityContext = null;

    /// <summary>
    /// Placeholder values; MostrarListaPaises overwrites itemCount before layout, and columnCount 1
    /// gives a single column.
    /// </summary>
    int itemCount = 10, columnCount = 1;

    public void MostrarListaPaises()
    {
        // Old items are deactivated, not removed, before the new items are added.
        foreach (Transform child in ListaPaises.transform)
        {
            child.gameObject.SetActive(false);
        }

        // One list item per entry in the first element of the downloaded JSON.
        itemCount = MenuEvents.JSON[0].Count;

        CargarLista();
    }

    //ListaPaises
    void CargarLista()
    {
        //Instantiate Items
        RectTransform itemPrefabRectPais = itemPrefabPais.GetComponent<RectTransform>();
        RectTransform containerRectPais = ListaPaises.GetComponent<RectTransform>();
        //calculate the width and height of each child item.
        float widthPais = containerRectPais.rect.width / columnCount;
        float ratioPais = widthPais / itemPrefabRectPais.rect.width;
        float heightPais = itemPrefabRectPais.rect.height * ratioPais;
        // Rows round up, e.g. 10 items in 3 columns give 3 full rows plus 1 for the remainder, so
        // 4.
        int rowCount = itemCount / columnCount;
        if (itemCount % columnCount > 0)
            rowCount++;

        // With a 600-wide container and a 300x50 prefab, the ratio is 2, so rows are 100 high and
        // 10 rows need 1000 units, split evenly above and below the anchors.
        float scrollHeightPais = heightPais * rowCount;
        containerRectPais.offsetMin = new Vector2(containerRectPais.offsetMin.x, -scrollHeightPais / 2.0f);
        containerRectPais.offsetMax = new Vector2(containerRectPais.offsetMax.x, scrollHeightPais / 2.0f);

        int j = 0;
        for (int i = 0; i < itemCount; i++)
        {
            //this is used instead of a double for loop because itemCount may not fit perfectly into the rows/columns
            if (i % columnCount == 0)
                j++;


            //create a new item, name it, and set the parent
            GameObject newItemPais = Instantiate(itemPrefabPais);
            newItemPais.name = i.ToString();
            newItemPais.transform.SetParent(ListaPaises.transform, false);

            //0: Country, 1:Code Country, 3: Operator and 4: ShorCode
            newItemPais.transform.GetChild(0).GetComponent<Text>().text = MenuEvents.JSON[0][i][0].ToString().Replace("\"", string.Empty).Replace("_", " ");


            //move and size the new item
            RectTransform rectTransformPais = newItemPais.GetComponent<RectTransform>();

            // Item 0 in one column gets x = -width/2 and y = height/2 - rowHeight, its bottom-left
            // corner; offsetMax then adds one cell's width and height.
            float x = -containerRectPais.rect.width / 2.0f + widthPais * (i % columnCount);
            float y = containerRectPais.rect.height / 2.0f - heightPais * j;
            rectTransformPais.offsetMin = new Vector2(x, y);

            x = rectTransformPais.offsetMin.x + widthPais;
            y = rectTransformPais.offsetMin.y + heightPais;
            rectTransformPais.offsetMax = new Vector2(x, y);

        }

        // A value of 1 scrolls the list back to the top.
        ListaPaises.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void Terminos()
    {
        Application.OpenURL("http://www.terms-host.example/terminos/");
    }

    public void CargarCodeCountry()
    {
        // Shows the selected entry's dialing code with a leading "+".
        txtCodeCountry.text = "+" + MenuEvents.JSON[0][int.Parse(name)][1].ToString().Replace("\"", string.Empty);
    }

    public void IngresarButton()
    {
        print(MenuEvents.JSON[0][int.Parse(name)][0].ToString().Replace("\"", string.Empty) + " " + (txtCodeCountry.text + txtNumero.text).Replace("+", string.Empty) + " " + MenuEvents.JSON[0][int.Parse(name)][3][0].ToString().Replace("\"", string.Empty));


        // Attaches the current thread to the JVM before the Java calls below.
        AndroidJNI.AttachCurrentThread();

        androidClass = new AndroidJavaClass("com.solvelio.music.Interaccion");
        // Passes the first short code of the selected entry to the static Java method setSender.
        androidClass.CallStatic("setSender", MenuEvents.JSON[0][int.Parse(name)][4][0].ToString().Replace("\"", string.Empty));

        // MenuEvents stores these in PlayerPrefs and starts the ws2 request, with "+" stripped
        // from the number.
        FindObjectOfType<MenuEvents>().SegundoLlamado(MenuEvents.JSON[0][int.Parse(name)][0].ToString().Replace("\"", string.Empty), (txtCodeCountry.text + txtNumero.text).Replace("+", string.Empty), MenuEvents.JSON[0][int.Parse(name)][3][0].ToString().Replace("\"", string.Empty));
        transform.parent.gameObject.SetActive(false);

    }
}
