/*
 * Holds an inspector-set string array, objectList; Start and Update do nothing.
 */
using UnityEngine;

public class EnvironmentRoot : MonoBehaviour {

    public string[] objectList;

    private void Start() {
    }

    private void Update() {
    }
}
