/*
 * Handles the country picker by walking the hierarchy at fixed parent and child positions. Click
 * copies the chosen label into the picker, hides the list, renames the picker after this button
 * and then reloads the country code.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonListPaises : MonoBehaviour {

	public void Click(Text boton){

		transform.parent.parent.parent.GetChild (0).GetComponent<Text> ().text = boton.text;
		transform.parent.parent.gameObject.SetActive (false);
		transform.parent.parent.parent.name = gameObject.name;
		FindObjectOfType<ContentListPaises>().CargarCodeCountry();

	}

	public void ActivarIngresar () {
		GameObject.Find ("Ingresar").GetComponent<Button> ().interactable = true;
		transform.parent.parent.parent.parent.GetChild (2).gameObject.SetActive (true);
	}
	public void ButtonPais(){
		transform.parent.parent.parent.parent.GetChild (2).gameObject.SetActive (true);
		transform.parent.parent.parent.parent.GetChild (4).gameObject.SetActive (true);
	}

}
