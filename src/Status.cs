using UnityEngine;

public class Status : MonoBehaviour {

	/// <summary>
	/// Starts full; a test sets 90 and then expects a moveSpeed of 2.
	/// </summary>
	public int hp = 100; //The enemy's health
}
