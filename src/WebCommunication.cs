using UnityEngine;

/*
 * Add this in header of HTML web games:
<script type="text/javascript">

window.onload = function ()
{
  var pathname = window.location.hostname;
  UnityObject2.instances[0].getUnity().SendMessage("WebCommunication", "SetWebURL", pathname);
}

</script>
*/

public class WebCommunication : MonoBehaviour {

	public static string webURL = string.Empty;

	/// <summary>
	/// Kept across scene loads so that SendMessage from the page can always find the
	/// "WebCommunication" object.
	/// </summary>
	void Awake(){
		DontDestroyOnLoad(this);
		
		//in case method gets fired earlier, test it explicitly
		CheckURL();
		
		// Asks again after five seconds in case the page was not ready for the first request.
		Invoke("CheckURL", 5.0f);
	}
	
	void CheckURL()
	{
		if(Application.isWebPlayer)
		{
			Debug.Log("WebCommunication.CheckURL fired.");
			// Tries each known page wrapper in turn; each one that exists sends the hostname back
			// to SetWebURL.
			Application.ExternalEval("if(typeof a10UnitySupport != 'undefined'){  a10UnitySupport.getUnityObject().SendMessage(\"WebCommunication\", \"SetWebURL\", window.location.hostname);  }");
			Application.ExternalEval("if(typeof u != 'undefined'){  u.getUnity().SendMessage(\"WebCommunication\", \"SetWebURL\", window.location.hostname);  }");
			Application.ExternalEval("if(typeof UnityObject2 != 'undefined'){   UnityObject2.instances[0].getUnity().SendMessage(\"WebCommunication\", \"SetWebURL\", window.location.hostname);  }");
		}
	}
	
	void SetWebURL(string url){
		Debug.Log("Received SetWebURL: " + url);
		webURL = url;
	}

}
