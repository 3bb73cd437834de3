using System.Linq;
using UnityEngine;

public class SpriteGetter : MonoBehaviour{
	
	// The scene holds one sprite a move type and one a target type: blank ones here.
	public Sprite[] SpriteWeapon = Enumerable.Range(0, 8).Select(i => Resources.Load<Sprite>("Weapon" + i)).ToArray();
	public Sprite[] SpriteTarget = Enumerable.Range(0, 3).Select(i => Resources.Load<Sprite>("Target" + i)).ToArray();
}
