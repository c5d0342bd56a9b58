/*
 * Fetches the scene XML through the ARCamera's Communicator and copies its settings into shared
 * LRCommon fields. The version and extended-tracking flag come from the scene element, then the
 * move and rotate flags if those elements are present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using System.IO;


public class SceneParser : MonoBehaviour {
	private LRDebug mDebug;
	private GameObject mScriptHolder;
	private GameObject mARCamera;
	XmlNodeList transform;
	int tagcount;
	// Use this for initialization
	void Start () {
		mARCamera = GameObject.Find ("ARCamera");
        mScriptHolder = GameObject.Find("ScriptHolder");
        mDebug = mScriptHolder.GetComponent<LRDebug>();
	}

	public IEnumerator ParseScene(string scene_url){
        string xml_data = string.Empty;

        // If the request fails, the callback is not called and xml_data stays empty.
        yield return StartCoroutine(mARCamera.GetComponent<Communicator>().GetSceneXML(scene_url, result =>
        {
            xml_data = result;
        }));

        mDebug.Log(xml_data);

        using (XmlReader reader = XmlReader.Create(new StringReader(xml_data)))
        {

            reader.ReadToFollowing("scene");
            // Attributes are read by position, not by name: index 1 is taken as the version and
            // index 2 as the extended-tracking flag, so attribute order in the XML matters. The
            // version uses the invariant culture, so "1.5" parses the same on any device.
            reader.MoveToAttribute(1);
            LRCommon.LR_SCENE_VERSION = float.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);

            reader.MoveToAttribute(2);
            LRCommon.LR_USE_EXTENDED_TRACKING = bool.Parse(reader.Value);
            mDebug.Log ("Scene Version = " + LRCommon.LR_SCENE_VERSION);
            mDebug.Log ("Extended Track = " + LRCommon.LR_USE_EXTENDED_TRACKING);

            if (reader.ReadToFollowing("move"))
            {
                LRCommon.LR_SCENE_MOVE_ENABLED = reader.ReadElementContentAsBoolean();
            }

            if (reader.ReadToFollowing("rotate"))
            {
                LRCommon.LR_SCENE_ROTATION_ENABLED = reader.ReadElementContentAsBoolean();
            }

            mDebug.Log("Rotation = " + LRCommon.LR_SCENE_ROTATION_ENABLED);
            mDebug.Log("Move = " + LRCommon.LR_SCENE_MOVE_ENABLED);
            mDebug.Log ("End");
        }

    }

}
