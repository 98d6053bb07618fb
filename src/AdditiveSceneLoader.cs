using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AdditiveSceneLoader : Initializer 
{
	public List<string> scenes;
	
	// root objects of the scenes loaded by this loader
	[HideInInspector]
	public List<GameObject> loadedScenes;
	
	void Awake()
	{
		gameObject.tag = "Loader";
	}
	
	public override IEnumerator Initialize()
	{
		// Scenes load in list order, each one waiting until it is streamed and ready.
		foreach( string scene in scenes )
		{
			// wait until the scene can be loaded
			while( !Application.CanStreamedLevelBeLoaded( scene ) )
				yield return null;
				
			// load the scene
			Application.LoadLevelAdditive( scene );
		}
		// give the scripts a frame to be instantiated, then get the gameobjects with
		// specific tags to initialize them
		yield return null;
		loadedScenes = new List<GameObject>( GameObject.FindGameObjectsWithTag( "AdditiveSceneRoot" ) );
	}
}
