using UnityEngine;

namespace CockFighter.Client
{
    public partial class GameManager
    {
        // Moves the spot a bird is heading for (pos: playerMoveTo or opponentMoveTo, which CheckPosition
        // then eases the bird to) sideways by amount: a dodge steps 20, a hit knocks the bird back by its
        // damage. side is the side of the dodge or of the hit (false left, true right, as in the hit
        // animations and aim points), the bird goes off to the other side of itself; player picks which
        // bird's left and right count (the two face each other). The spot stays inside the arena.
        private void MoveTo(ref Vector3 pos, int amount, bool side, bool player)
        {
            GameObject bird = player ? BirdObject : BirdOpponentObject;
            Vector3 birdRight = bird != null
                ? bird.transform.right
                : Quaternion.Euler(0, player ? right.y : left.y, 0) * Vector3.right;
            birdRight.y = 0;
            birdRight = birdRight.normalized;

            Vector3 to = pos + birdRight * (side ? -amount : amount);

            float limit = restrictionMovement - 1;
            to.x = Mathf.Clamp(to.x, -limit, limit);
            to.z = Mathf.Clamp(to.z, -limit, limit);
            pos = to;
        }
    }
}
