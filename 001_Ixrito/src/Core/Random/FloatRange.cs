/*
 * Returns a uniform random float between Min and Max; the two bounds may be given in either order.
 */
using UnityEngine;

namespace Ixrito.Core.Random
{
    [System.Serializable]
    public class FloatRange
    {
        public float Min;
        public float Max;

        public float GetRandomValue()
        {
            float rand = Min;

            // When the bounds are equal, Min is returned without calling Random. Reversed bounds
            // are swapped before the call.
            if( Min != Max )
            {
                if( Min < Max )
                    rand = UnityEngine.Random.Range( Min, Max );
                else
                    rand = UnityEngine.Random.Range( Max, Min );
            }

            return rand;
        }
    }
}
