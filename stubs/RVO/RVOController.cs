// Stands in for Pathfinding.RVO.RVOController (A* Pathfinding local avoidance), without avoidance:
// the agent heads straight for its target in the XZ plane; the game applies CalculateMovementDelta itself.
using UnityEngine;

namespace Pathfinding.RVO
{
    public class RVOController : MonoBehaviour
    {
        public float radius = 0.5f;
        Vector3 target;
        float speed;

        public void SetTarget(Vector3 pos, float speed, float maxSpeed)
        {
            target = pos;
            this.speed = System.Math.Min(speed, maxSpeed);
        }

        // The step toward the target for deltaTime at the set speed, never past it; zero while disabled.
        public Vector3 CalculateMovementDelta(float deltaTime)
        {
            if (!enabled) return Vector3.zero;
            Vector3 d = target - transform.position;
            d.y = 0;
            float dist = Vector3.Magnitude(d), step = speed * deltaTime;
            return dist > step ? d * (step / dist) : d;
        }
    }
}
