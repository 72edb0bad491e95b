/*
 * Loads the game scene directly when a first argument is given, storing it as the map file path;
 * otherwise continues to the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CommandLine : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		string cmd = System.Environment.CommandLine;
		string[] args = System.Environment.GetCommandLineArgs();

		if( args.Length > 1 )
		{
			ValvanixGlobal.MapFilePath = args[ 1 ];
			SceneManager.LoadScene( "4) GAME" );
		}
		else
		{
			GameSupport.LoadNextScene();
		}
	}
}
