/*
 * Start saves the Text's content and blanks it; each time GameManager's typy flag is set, Update
 * clears that flag and starts a coroutine that re-types the saved message one character at a time,
 * with an optional sound per letter.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AutoType : MonoBehaviour {

  public float letterPause = 0.2f;
  public AudioClip sound;
	
  public GameObject finalDialogCam;
	
  private string message;
	
  // Use this for initialization
  void Start () {
    message = gameObject.GetComponent<Text>().text;
    gameObject.GetComponent<Text>().text = "";
  }
	
  // Update is called once per frame
  void Update () {
	    if (GameManager.Instance.typy) {
		    GameManager.Instance.typy=false;
		    gameObject.GetComponent<Text>().text = "";
		    StartCoroutine(TypeText());
	    }
  }

  IEnumerator TypeText () {
    foreach (char letter in message.ToCharArray()) {
      gameObject.GetComponent<Text>().text += letter;
      if (sound)
		GetComponent<AudioSource>().PlayOneShot (sound);			
      yield return 0;
      // Each letter waits one frame plus letterPause, so 10 letters at 0.2 take about 2 seconds
      // plus 10 frames.
      yield return new WaitForSeconds (letterPause);
    }
  }
}
