// Stand-in for ProtectCameraFromWallClip (Unity Standard Assets, Cameras), with the members this game calls.
using UnityEngine;

// On a camera rig it pulls the camera in front of any wall between the rig and the camera. There is
// no physics world here to hold walls, so there is never one in the way and the camera stays put;
// the game only switches it on and off.
public class ProtectCameraFromWallClip : MonoBehaviour
{
}
