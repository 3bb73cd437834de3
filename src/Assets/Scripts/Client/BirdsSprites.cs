using UnityEngine;
using CockFighter;
using CockFighter.Enumerators;

// The bank of bird icon layers on Main/BirdsIcons (BirdIconsPanel): Border, Main, Details and Lights
// by bird type, Camoflages by skin type. The scene fills it; a bank made where no scene ships
// starts with blank sprites, one a slot.
public class BirdsSprites : MonoBehaviour
{
	private const int BirdsCount = (int)BirdType.Boss5 + 1;

	public Sprite[] Border = Blank("Border", BirdsCount);
	public Sprite[] Main = Blank("Main", BirdsCount);
	public Sprite[] Camoflages = Blank("Camoflage", CockFighter.Main.defaultSkins.Count);
	public Sprite[] Details = Blank("Details", BirdsCount);
	public Sprite[] Lights = Blank("Lights", BirdsCount);

	private static Sprite[] Blank(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
			sprites[i] = Resources.Load<Sprite>(name + i);
		return sprites;
	}
}
