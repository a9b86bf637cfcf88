//General outline of iTween and ways to get documentation. Feel free to remove this class!
using UnityEngine;

public class SampleInfo : MonoBehaviour
{
	/// <summary>
	/// OnGUI can run several times per frame, so this layout is rebuilt on every call.
	/// </summary>
	void OnGUI(){
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		// Must pair with EndHorizontal within the same OnGUI call, or the layout breaks.
		GUILayout.BeginHorizontal();
		GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
		// Returns true only on the event of the click itself, so the page opens once per click.
		if(GUILayout.Button("http://itween.pixelplacement.com")){
			Application.OpenURL("http://itween.pixelplacement.com");
		}
		GUILayout.EndHorizontal();
	}
}
