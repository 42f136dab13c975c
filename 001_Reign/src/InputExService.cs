/*
 * One persistent object updates every InputEx button mapping once per frame, and later duplicates
 * destroy their own game object in Start.
 */
using Reign;
using UnityEngine;

public class InputExService : MonoBehaviour {

    private static InputExService singleton;

    private void Start() {

        if(InputExService.singleton != null) {
            Destroy(gameObject);
            return;
        }

        InputExService.singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update() {

        foreach(InputExButtonMap map in InputEx.ButtonMappings) {
            map.update();
        }
    }
}
