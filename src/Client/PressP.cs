/*
 * Holds an x and y float pair, which the parameterless constructor sets to zero.
 */
using UnityEngine;
using JsonFx.Json;

namespace CockFighter.Client
{
    public class PressP
    {
        public float x;
        public float y;

        public PressP()
        {
            x = 0;
            y = 0;
        }

        public PressP(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

    }
}
