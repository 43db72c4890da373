/*
 * Runs one song's quiz screen. Awake reads Database.xml from persistent storage, finds the song
 * node for MenuEvents.ARTISTA and MenuEvents.CANCION, and spreads its three answer attributes
 * across the option texts in a random order. It then instantiates the play prefab. Start picks the
 * slide-in animation and, after a delay, RielPlay plays the audio and starts a repeating timer
 * that turns the handle. buttonNext moves to the neighbouring song of six by reloading scene 3,
 * and Guardar records a solved song in the XML and in the score.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Xml;
using System.Collections;

public class AnimacionPlay : MonoBehaviour
{		
		public GameObject handle;
		public MenuEvents background;
		public Text cancionNumero, opcionA, opcionB, opcionC, Puntos, NombreArtista;
		float rotacion;
		int currentCancion;
		GameObject playCanciones;	
		XmlDocument xmlDoc;
		XmlNodeList cancionXML;
		bool pause;
		/// <summary>
		/// Static, so it survives the scene reload that buttonNext triggers. It still holds 0
		/// before any song has been left.
		/// </summary>
		static int lastCancion;

	void Awake () {
		ReadItems();
		playCanciones= Instantiate(Resources.Load<GameObject>("Plays/"+MenuEvents.PLAY));
	
	}

    void Start()
    {

		pause=false;
		// MenuEvents.CANCION is zero-based and currentCancion is one-based. For example, CANCION 2
		// gives currentCancion 3 and the label "CANCIÓN 03".
		currentCancion=MenuEvents.CANCION+1;
		cancionNumero.text="CANCIÓN 0"+currentCancion;

		// Attribute 0 of the song node is "1" once Guardar has marked the song solved.
		if (cancionXML.Item (0).Attributes.Item (0).Value == "1") {
			opcionA.gameObject.transform.parent.gameObject.GetComponent<RespuestasEvents> ().ResolverEstado ();

		}

		Puntos.text = PlayerPrefs.GetInt ("score").ToString()+" Pts";
			
		// Moving from song 1 back to song 6 by wrapping counts as going backwards, and from 6 to 1
		// as forwards. Otherwise the direction comes from comparing the two numbers.
		if(lastCancion==1 && currentCancion==6){
			GetComponent<Animator>().Play("animPlay2");
		}else if(lastCancion==6 && currentCancion==1){
			GetComponent<Animator>().Play("animPlay");
		}else{
			if (lastCancion == 0 || lastCancion < currentCancion) {
				GetComponent<Animator>().Play("animPlay");

			} else {
				GetComponent<Animator>().Play("animPlay2");

			}
		}
		StartCoroutine (Play());
    }

	IEnumerator Play(){
		yield return new WaitForSeconds (0.6f);
		RielPlay ();
	}
	   void Update()
	{
			if (!pause) {
				handle.transform.rotation = Quaternion.AngleAxis(rotacion, Vector3.forward);
			}
	}

	void ReadItems(){
		
		//lee el XML (database)
		xmlDoc= new XmlDocument();
		xmlDoc.Load (Application.persistentDataPath+"/Database.xml");
		cancionXML=xmlDoc.GetElementsByTagName("Cancion"+MenuEvents.ARTISTA.ToString()+"_"+MenuEvents.CANCION.ToString());

		NombreArtista.text=(xmlDoc.GetElementsByTagName("Artista_"+MenuEvents.ARTISTA.ToString()).Item(0).ChildNodes.Item(1).InnerText).ToUpper();
		// The int overload excludes the maximum, so this gives 0 to 5, one value for each of the
		// six orders of three answers.
		int rand=UnityEngine.Random.Range(0,6);
		switch (rand){
			case 0:
				// In every case the option that receives attribute 1 is the one whose parent gets
				// the "Finish" tag.
				opcionA.text=cancionXML.Item(0).Attributes.Item(1).Value;
				opcionB.text=cancionXML.Item(0).Attributes.Item(2).Value;
				opcionC.text=cancionXML.Item(0).Attributes.Item(3).Value;
				opcionA.transform.parent.tag="Finish";
				break;
			case 1:
				opcionA.text=cancionXML.Item(0).Attributes.Item(3).Value;
				opcionB.text=cancionXML.Item(0).Attributes.Item(1).Value;
				opcionC.text=cancionXML.Item(0).Attributes.Item(2).Value;
				opcionB.transform.parent.tag="Finish";
				break;
			case 2:
				opcionA.text=cancionXML.Item(0).Attributes.Item(2).Value;
				opcionB.text=cancionXML.Item(0).Attributes.Item(3).Value;
				opcionC.text=cancionXML.Item(0).Attributes.Item(1).Value;
				opcionC.transform.parent.tag="Finish";
				break;
			case 3:
				opcionA.text=cancionXML.Item(0).Attributes.Item(1).Value;
				opcionB.text=cancionXML.Item(0).Attributes.Item(3).Value;
				opcionC.text=cancionXML.Item(0).Attributes.Item(2).Value;
				opcionA.transform.parent.tag="Finish";
				break;
			case 4:
				opcionA.text=cancionXML.Item(0).Attributes.Item(3).Value;
				opcionB.text=cancionXML.Item(0).Attributes.Item(2).Value;
				opcionC.text=cancionXML.Item(0).Attributes.Item(1).Value;
				opcionC.transform.parent.tag="Finish";
				break;
			case 5:
				opcionA.text=cancionXML.Item(0).Attributes.Item(2).Value;
				opcionB.text=cancionXML.Item(0).Attributes.Item(1).Value;
				opcionC.text=cancionXML.Item(0).Attributes.Item(3).Value;
				opcionB.transform.parent.tag="Finish";
				break;
		}

	}
	public void RielPlay(){
		playCanciones.GetComponent<PlayManager>().PlayCancion(currentCancion-1);
		// Every 0.018 s TimeMusic subtracts 0.5 degrees until the angle passes -280. That takes
		// 560 steps, about 10 s, before the audio stops and the button re-enables.
		InvokeRepeating("TimeMusic",Time.deltaTime,0.018f);
		gameObject.GetComponent<Button>().interactable=false;
	
	}
	void TimeMusic(){
		if(rotacion>-280f){
			rotacion-=.5f;
		}else{
			rotacion=0;
			CancelInvoke("TimeMusic");
			gameObject.GetComponent<Button>().interactable=true;
			playCanciones.GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// lado 0 steps back and lado 1 steps forward, wrapping within songs 1 to 6. For example,
	/// current 1 with lado 0 sets CANCION 5 (song 6), and current 3 with lado 1 sets CANCION 3
	/// (song 4).
	/// </summary>
	public void buttonNext(int lado){
		lastCancion = currentCancion;

		switch (lado) {
		case 0:
			if (currentCancion == 1) {
				MenuEvents.CANCION = 5;
			} else {
				MenuEvents.CANCION = currentCancion - 2;
			}
			StartCoroutine (LoadLevel ());
			GetComponent<Animator> ().Play ("animSalidaPlayDer");
			break;
		case 1:
			if (currentCancion == 6) {
				MenuEvents.CANCION = 0;
			} else {
				MenuEvents.CANCION = currentCancion;
			}
			StartCoroutine (LoadLevel ());
			GetComponent<Animator> ().Play ("animSalidaPlayIzq");
			break;
		}
	}
	IEnumerator LoadLevel(){
		// Waits so the exit animation can play before scene 3 reloads with the new
		// MenuEvents.CANCION.
		yield return new WaitForSeconds (0.5f);
		Application.LoadLevel (3);
	}
	public void Guardar(){
		// Each call sets the solved flag and adds one to the second attribute of the artist node's
		// last child, then writes the whole document back to disk.
		cancionXML.Item(0).Attributes.Item(0).Value="1";
		int itemSave=int.Parse(xmlDoc.GetElementsByTagName("Artista_"+MenuEvents.ARTISTA.ToString()).Item(0).LastChild.Attributes.Item(1).Value);
		xmlDoc.GetElementsByTagName("Artista_"+MenuEvents.ARTISTA.ToString()).Item(0).LastChild.Attributes.Item(1).Value=(itemSave+1).ToString();
		xmlDoc.Save (Application.persistentDataPath+"/Database.xml");
		// Each call adds 25 to the stored score.
		PlayerPrefs.SetInt ("score", PlayerPrefs.GetInt ("score") + 25);
		Puntos.text = PlayerPrefs.GetInt ("score").ToString()+" Pts";
	}
	void OnDestroy(){

	}



	public void StopMusic(){
		// Update stops applying rotacion to the handle, but it does not cancel the repeating
		// TimeMusic invoke.
		pause = true;
		playCanciones.GetComponent<AudioSource>().Stop();
	}
}
