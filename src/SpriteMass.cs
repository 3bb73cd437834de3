using UnityEngine;

public class SpriteMass : MonoBehaviour {

	public Sprite[] spites = { Resources.Load<Sprite>("Button_Fight0"), Resources.Load<Sprite>("Button_Fight1") }; // the scene holds two blank sprites here
	
}
