using UnityEngine;

// The bank of bird icon layers on Main/BirdsIcons (BirdIconsPanel): Border, Main, Details and Lights
// by bird type, Camoflages by skin type. The scene fills it.
public class BirdsSprites : MonoBehaviour
{
	public Sprite[] Border;
	public Sprite[] Main;
	public Sprite[] Camoflages;
	public Sprite[] Details;
	public Sprite[] Lights;
}
