/*
 * Draws two developer buttons near the bottom-right of the screen that call PlayerManager,
 * imported statically from MM_Client. One passes the current bird's power and health gap to its
 * energy and health calls, and the other adds 100000 FC and 100000 dollars.
 */
using CockFighter;
using static CockFighter.Client.MM_Client;
using UnityEngine;

public class DeveloperDebug : MonoBehaviour
{
    private void Awake()
    {
        if (!Main.UseDebug)
        {
            // Once the component is disabled, Unity stops calling OnGUI, so no buttons are drawn
            // when debug is off or on the server.
            gameObject.GetComponent<DeveloperDebug>().enabled = false;
        }
        if (Main.IsServer)
        {
            gameObject.GetComponent<DeveloperDebug>().enabled = false;
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(new Vector2(Screen.width - 400, Screen.height - 50), new Vector2(150, 50)), "Repair and refill"))
        {
            PlayerManager.IncreaseEnergy(PlayerManager.GetCurrentBird.power);
            // For example, maxHealth 100 and currentHealth 70 give a delta of 30.
            var delta = PlayerManager.GetCurrentBird.maxHealth - PlayerManager.GetCurrentBird.currentHealth;
            PlayerManager.SetCurrentBirdHealth(delta);
            PlayerManager.DecreaseEnergy(delta, true);
            PlayerManager.IncreaseEnergy(PlayerManager.GetCurrentBird.power);
        }
        if (GUI.Button(new Rect(new Vector2(Screen.width - 550, Screen.height - 50), new Vector2(150, 50)), "Add FC and $"))
        {
            PlayerManager.ChangeFCCount(100000, false, false, false);
            PlayerManager.ChangeDollarsCount(100000, false, false, false, -1, -1);
        }
    }
}
