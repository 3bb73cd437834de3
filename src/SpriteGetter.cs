/*
 * Component holding two public sprite arrays, which Unity serializes with its game object.
 */
using UnityEngine;

public class SpriteGetter : MonoBehaviour{
	
	public Sprite[] SpriteWeapon;
	public Sprite[] SpriteTarget;
}
