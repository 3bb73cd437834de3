using System;
using System.Collections.Generic;
using UnityEngine;
using CockFighter.Enumerators;

// The holder of the bird models on Main/3DModels/Birds (tagged "Main"), both indexed by (int)BirdType:
// the models loaded so far (Main loads them one by one, so Count is how many are loaded) and the
// materials a bird wears as the player's or as the opponent's. The scene fills the materials;
// a holder made where no scene ships starts with a blank one for each side of each bird.
public class BirdsModels : MonoBehaviour
{
	[Serializable]
	public class BirdMaterial
	{
		public Material[] player;
		public Material[] opponent;
	}

	public List<GameObject> BirdModels = new List<GameObject>();

	public BirdMaterial[] BirdMaterials = BlankMaterials();

	private static BirdMaterial[] BlankMaterials()
	{
		BirdMaterial[] materials = new BirdMaterial[(int)BirdType.Boss5 + 1];
		for (int i = 0; i < materials.Length; i++)
		{
			materials[i] = new BirdMaterial
			{
				player = new[] { Resources.Load<Material>("Bird" + (i + 1) + "Player") },
				opponent = new[] { Resources.Load<Material>("Bird" + (i + 1) + "Opponent") }
			};
		}
		return materials;
	}
}
