//Simplest of all iTween examples showing rotation. Simply drop this script on an object you'd like to move!
using UnityEngine;

public class RotateSample : MonoBehaviour
{
	void Start(){
		//Rotate 1/4 turn on the x axis infinitely
		iTween.RotateBy(gameObject, iTween.Hash("x", .25,"easeType","easeInOutBack","loopType","pingPong","delay",.4));
	}

}
