/*
 * Component holding one public sprite array, which Unity serializes with its game object.
 */
using UnityEngine;

public class SpriteMass : MonoBehaviour {

	public Sprite[] spites;
	
}
