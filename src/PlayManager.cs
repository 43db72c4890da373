using UnityEngine;

/// <summary>
/// Sits beside the AudioSource on the Plays/&lt;artist&gt; prefab and holds the artist's six clips.
/// </summary>
public class PlayManager : MonoBehaviour
{
	public AudioClip[] canciones;

	public void PlayCancion(int cancion){
		AudioSource audio = GetComponent<AudioSource>();
		audio.clip = canciones[cancion];
		audio.Play();
	}
}
