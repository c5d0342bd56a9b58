/*
 * Static gallery and id helpers. As shown, SyncGallery returns without doing anything and getID
 * returns -1.
 */
using UnityEngine;

public class SybeTecPlugin : MonoBehaviour {

    public static void SyncGallery(string path){

    }

    public static int getID()
    {
        return -1;

    }
}
