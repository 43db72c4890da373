using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On each option button. AnimacionPlay tags the right option's button "Finish".
/// </summary>
public class RespuestasEvents : MonoBehaviour
{
	public void Responder(){
		if (tag == "Finish") {
			FindObjectOfType<AnimacionPlay>().Guardar();
			ResolverEstado();
		} else {
			GetComponent<Button>().interactable = false;
		}
	}

	// Turns every option button off and colours the right one with the green of a solved song.
	public void ResolverEstado(){
		foreach (Transform opcion in transform.parent) {
			opcion.GetComponent<Button>().interactable = false;
			if (opcion.tag == "Finish")
				opcion.GetComponent<Image>().color = new Color(0.2235294f, 0.6666667f, 0.2901961f);
		}
	}
}
