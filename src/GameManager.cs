using UnityEngine;

public class GameManager : MonoBehaviour {

	public static GameManager Instance;

	public bool typy; //A request to type the dialog out
	public bool isGameStart; //Play has begun
	public bool isAttackPos; //The player stands where enemy fire reaches
	public int PlayerHealth = 100;

	void Awake () {
		// Each Awake overwrites Instance, so the last GameManager made is the one read.
		Instance = this;
	}
}
