/*
 * Holds no state or behaviour and, since it does not derive from ActionUnit, cannot be queued as a
 * step.
 */
using UnityEngine;
using PelnoTra;
using Network.Messages;

namespace ActionSequence
{
    public class AUMoveToMap 
    {

        public AUMoveToMap()
        {
            
        }
    }
}
