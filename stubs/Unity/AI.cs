// Stand-in for navigation: an agent walks its transform in a straight line toward the destination
// at its speed each frame and stops within the stopping distance; a surface's bake is recorded.
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, IEngineUpdate
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120;
        public float acceleration { get; set; } = 8;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool autoBraking { get; set; } = true;
        public bool isStopped { get; set; }
        public float radius { get; set; } = 0.5f;
        public float baseOffset { get; set; }
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }
        /// <summary>
        /// Always false here; in Unity it is true while a requested path is still being computed.
        /// </summary>
        public bool pathPending => false;
        public bool isOnNavMesh => true;
        public Vector3 destination { get => _destination; set => SetDestination(value); }
        public Vector3 nextPosition { get => _position ?? transform.position; set => _position = value; }

        [EngineState] private Vector3 _destination;
        [EngineState] private Vector3? _position;

        public float remainingDistance => hasPath ? Vector3.Distance(Flat(nextPosition), Flat(_destination)) : 0;

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 position)
        {
            _position = null;
            transform.position = position;
            ResetPath();
            return true;
        }

        public void Move(Vector3 offset) => transform.position += offset;

        void IEngineUpdate.EngineUpdate()
        {
            // Turning updatePosition back on brings the transform to the simulated position.
            if (updatePosition && _position != null)
            {
                transform.position = _position.Value;
                _position = null;
            }
            if (!hasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 from = nextPosition;
            Vector3 to = new Vector3(_destination.x, from.y, _destination.z);
            float left = Vector3.Distance(from, to);
            if (left <= Mathf.Max(stoppingDistance, 1e-3f))
            {
                velocity = Vector3.zero;
                return;
            }
            // The agent moves in a straight line at full speed, ignoring acceleration,
            // angularSpeed and obstacles, unlike Unity's path following.
            Vector3 next = Vector3.MoveTowards(from, to, speed * Time.deltaTime);
            velocity = Time.deltaTime > 0 ? (next - from) / Time.deltaTime : Vector3.zero;
            if (updatePosition) transform.position = next;
            else _position = next;
            if (updateRotation && velocity.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(velocity);
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
        public float distance { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always reports a hit at the source position, ignoring maxDistance and areaMask; Unity
        /// returns the nearest point on the mesh or false.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    public class NavMeshSurface : Behaviour
    {
        public int bakeCount { get; private set; }
        public void BuildNavMesh() => bakeCount++;
    }
}
