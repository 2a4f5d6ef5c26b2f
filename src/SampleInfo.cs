using UnityEngine;

/// <summary>
/// This is a simple helper script to display information on each of the iTween example scenes.
/// </summary>
public class SampleInfo : MonoBehaviour{
    //General description of iTween displayed at player runtime:
    void OnGUI(){
        GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
        // BeginHorizontal must be matched by the EndHorizontal below, or the GUI layout groups
        // become unbalanced.
        GUILayout.BeginHorizontal();
        GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
        // Button returns true only on the click event, so the page opens once per click.
        if(GUILayout.Button("http://itween.pixelplacement.com"))Application.OpenURL("http://itween.pixelplacement.com");
        GUILayout.EndHorizontal();
    }
}
