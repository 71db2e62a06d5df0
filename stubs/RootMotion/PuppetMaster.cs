// Stands in for RootMotion.Dynamics.PuppetMaster (ragdoll), keeping the state it is given; nothing is simulated.
// OnFreezeFlag is the asset's local addition that the game calls before a dead soldier sinks.
using UnityEngine;

namespace RootMotion.Dynamics
{
    public class PuppetMaster : MonoBehaviour
    {
        public bool isAlive { get; private set; } = true;
        public bool freezeFlag { get; private set; }

        public void Kill() => isAlive = false;
        public void Resurrect() => isAlive = true;
        public void OnFreezeFlag(bool flag) => freezeFlag = flag;
    }
}
