// Stand-in for the Unity engine's navigation (not the engine): the ground on Host.WalkableLayers is
// walkable, and an agent walks straight toward its destination in x and z at its speed.
using StandIn;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        /// <summary>
        /// Always gives a straight two-corner path, marked complete, and returns true, ignoring the
        /// area mask and obstacles; Unity searches the baked navmesh and can fail or give a partial
        /// path.
        /// </summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public enum NavMeshBuildSourceShape { Mesh, Terrain }

    public struct NavMeshBuildSource
    {
        public NavMeshBuildSourceShape shape;
        public Object sourceObject;
        public Matrix4x4 transform;
        public int area;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        Vector3? target;
        Vector3 m_Velocity;

        public bool hasPath => target.HasValue;
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public Vector3 velocity => m_Velocity;
        public Vector3 destination { get => target ?? transform.position; set => SetDestination(value); }

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (target.HasValue) NavMesh.CalculatePath(transform.position, target.Value, NavMesh.AllAreas, p);
                return p;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path.corners.Length == 0) return false;
            target = path.corners[path.corners.Length - 1];
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            target = null;
            m_Velocity = Vector3.zero;
            return true;
        }

        /// <summary>
        /// Shifts the transform by the whole offset with no check; Unity keeps the agent on the
        /// navmesh.
        /// </summary>
        public void Move(Vector3 offset) => transform.position += offset;

        internal void Step(float dt)
        {
            if (!enabled) return;
            Move(dt);
            // The agent keeps to the navmesh: it stands at the height of the walkable ground.
            if (Physics.Raycast(transform.position + Vector3.up * 50, Vector3.down, out RaycastHit hit, 100, Host.WalkableLayers))
                transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
        }

        void Move(float dt)
        {
            if (isStopped || !target.HasValue) { m_Velocity = Vector3.zero; return; }
            Vector3 d = target.Value - transform.position;
            d.y = 0;
            float dist = d.magnitude;
            if (dist <= System.Math.Max(stoppingDistance, 0.01f) || dist <= speed * dt)
            {
                if (dist <= speed * dt) transform.position += d;
                target = null;
                m_Velocity = Vector3.zero;
                return;
            }
            m_Velocity = d / dist * speed;
            transform.position += m_Velocity * dt;
        }
    }
}
