using System;
using System.Collections.Generic;
using UnityEngine;

// The holder of the bird models on Main/3DModels/Birds (tagged "Main"), both indexed by (int)BirdType:
// the models loaded so far (Main loads them one by one, so Count is how many are loaded) and the
// materials a bird wears as the player's or as the opponent's. The scene fills the materials.
public class BirdsModels : MonoBehaviour
{
	[Serializable]
	public class BirdMaterial
	{
		public Material[] player;
		public Material[] opponent;
	}

	public List<GameObject> BirdModels = new List<GameObject>();

	public BirdMaterial[] BirdMaterials;
}
