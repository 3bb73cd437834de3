using System;
using UnityEngine;

// The damage marks (smoke, sparks, dents) a bird shows after a fight, from the lightest to the heaviest.
[Serializable]
public class ParticleDamaged
{
	public GameObject[] damages;

	// Shows as many marks as the share of health the bird has lost.
	public void Show(int current, int max)
	{
		if (damages == null)
			return;

		float lost = max > 0 ? 1f - Mathf.Clamp01((float)current / (float)max) : 0f;
		int count = (int)Math.Ceiling(lost * damages.Length);

		for (int i = 0; i < damages.Length; i++)
		{
			if (damages[i] != null)
				damages[i].SetActive(i < count);
		}
	}
}
