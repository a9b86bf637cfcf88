//Simplest of all iTween examples showing translation. Simply drop this script on an object you'd like to move!
using UnityEngine;

public class MoveSample : MonoBehaviour
{
	void Start(){
		//move 2 units right (x axis) infinitely
		iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
	}
}
