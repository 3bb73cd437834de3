/*
 * Pools floating hit texts taken from the children of parentText. Activate(string) must run first
 * to fill the pool. After that, each hit takes the next text in turn, detaches it, then places and
 * labels it. UpdateMove, called per frame, makes active texts rise, jitter sideways, face the
 * battle camera, shrink above height 15 and hide above 20.
 */
using System;
using UnityEngine;
using CockFighter.Client;
using CockFighter;
using CockFighter.Anim.BirdAnimations.JaderBirdControllers;
using CockFighter.Enumerators;

[Serializable]
public class ParticleTextsHit : Shell
{
	public Transform parentText;
	private GameObject[] hitText;
	private int numText = 0;

	public bool disActivate { get; set; }

	public void StopTimers()
	{
		disActivate = true;
	}

	public void Activate(string side)
	{
		// The pool size is the child count at this moment, and texts that have been detached no
		// longer count as children.
		hitText = new GameObject[parentText.childCount];
		for (int i = 0; i < parentText.childCount; i++)
			hitText[i] = parentText.GetChild (i).gameObject;
	}

	public void Activate(Vector3 pos, int damage, float color)
	{
		// Always shows MISS, because miss is passed as true.
		Activate (pos, 0, color, false, true);
	}

	public void Activate(Vector3 pos, int damage, float color,bool ko, bool miss = false)
	{
        if (disActivate)
			return;
		hitText [numText].SetActive (true);
		hitText [numText].transform.SetParent (null);
		hitText [numText].transform.position = pos;
		if (miss) {
			hitText [numText].GetComponent<TextMesh> ().text = "MISS";
		} else if (damage <= 0) {
			hitText [numText].GetComponent<TextMesh> ().text = "BLOCKED";
		} else if (!ko) {
			hitText [numText].GetComponent<TextMesh> ().text = damage.ToString ();
		} else
			hitText [numText].GetComponent<TextMesh> ().text = "KO";
		
		hitText [numText].GetComponent<TextMesh> ().color = Bird.GetColor (color);
		hitText [numText].GetComponent<TextMesh> ().transform.localScale = new Vector3 (-1, 1, 1);
		numText++;

		// Wraps round to reuse the oldest text: with 4 texts, the fifth hit takes index 0 even if
		// it is still visible.
		if (numText >= hitText.Length) 
			numText = 0;
	}

	public void UpdateMove()
	{
		if (hitText != null) {
			for(int i = 0 ; i < hitText.Length; i++)
			Move (hitText [i].transform, i );
		}
	}

	void Move(Transform transform, int num)
	{
		if (!transform.gameObject.activeSelf)
			return;
		transform.position += new Vector3 (0, Time.deltaTime * 8, UnityEngine.Random.Range(-Time.deltaTime * 2,Time.deltaTime * 2 ));
		transform.LookAt (MM_Client.GameManager.GetBattleCamera ());

		if (transform.position.y > 15) {
			// The x scale starts at -1 and grows by deltaTime while y and z shrink by the same
			// amount, so all three near zero after about a second; once x turns positive, the
			// whole scale is set to zero.
			transform.GetComponent<TextMesh> ().transform.localScale -= new Vector3 (-Time.deltaTime, Time.deltaTime, Time.deltaTime);

			if (transform.GetComponent<TextMesh> ().transform.localScale.x > 0) {
				transform.GetComponent<TextMesh> ().transform.localScale = new Vector3 (0, 0, 0);
			}
		}

		if (transform.position.y > 20) 
		{
			Stop (string.Empty,num,false);
		}

	}

	public void MoveShell(object[] param)
	{

	}

	public void Stop(string side, int num = 0, bool disa = false)
	{
		hitText[num].gameObject.SetActive (false);
	}
}
