// Stand-in for the Unity engine, written for this project from how its scripts call it: the
// built-in components. Physics and navigation are plain: box and sphere colliders, a flat navmesh
// that is walkable everywhere, and straight paths.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float[] layerCullDistances = new float[32];

        /// <summary>
        /// A ray from the camera through a screen point in pixels.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var half = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var height = Screen.height > 0 ? Screen.height : 1;
            var width = Screen.width > 0 ? Screen.width : 1;
            var local = new Vector3((position.x / width * 2 - 1) * half * width / height, (position.y / height * 2 - 1) * half, 1);
            return new Ray(transform.position, transform.TransformDirection(local));
        }
    }

    public class Collider : Component
    {
        public Vector3 center;
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        internal override bool IsEnabled { get { return _enabled; } }

        /// <summary>
        /// The distance along the ray to this collider, or a negative number when it misses.
        /// </summary>
        internal virtual float Hit(Ray ray) { return -1; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override float Hit(Ray ray)
        {
            var half = Vector3.Scale(size, transform.lossyScale) / 2;
            var min = transform.position + center - half;
            var max = transform.position + center + half;
            float near = 0, far = float.MaxValue;
            var o = new[] { ray.origin.x, ray.origin.y, ray.origin.z };
            var d = new[] { ray.direction.x, ray.direction.y, ray.direction.z };
            var lo = new[] { min.x, min.y, min.z };
            var hi = new[] { max.x, max.y, max.z };
            for (var i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                        return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override float Hit(Ray ray)
        {
            var toCentre = transform.position + center - ray.origin;
            var along = Vector3.Dot(toCentre, ray.direction);
            var r = radius * transform.lossyScale.x;
            var miss = toCentre.magnitude * toCentre.magnitude - along * along;
            if (miss > r * r)
                return -1;
            var t = along - Mathf.Sqrt(r * r - miss);
            return t >= 0 ? t : (along >= 0 ? 0 : -1);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest collider of an active object within the distance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var best = float.MaxValue;
            foreach (var collider in Scene.Alive<Collider>().Where(c => c.enabled))
            {
                var distance = collider.Hit(ray);
                if (distance < 0 || distance > maxDistance || distance >= best)
                    continue;
                best = distance;
                hitInfo = new RaycastHit { collider = collider, distance = distance };
            }
            return hitInfo.collider != null;
        }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Moves by the speed over this frame's time, on the ground plane; nothing collides.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            if (enabled)
                transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            return true;
        }
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; }
        public NavMeshPathStatus status { get; internal set; }

        public NavMeshPath()
        {
            corners = new Vector3[0];
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// The navmesh is the ground plane (y = 0): the point below or above within the distance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return Mathf.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    /// <summary>
    /// Walks its object straight to the destination at its speed, each frame.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float radius = 0.5f;
        bool _hasPath, _stopped;
        Vector3 _destination;

        public bool hasPath { get { return _hasPath; } }
        public bool pathPending { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

        public Vector3 destination
        {
            get { return _destination; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get { return _hasPath ? Vector3.Distance(transform.position, _destination) : 0; }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            _hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public void ResetPath()
        {
            _hasPath = false;
        }

        public void Stop()
        {
            _stopped = true;
        }

        public void Resume()
        {
            _stopped = false;
        }

        internal override void EngineUpdate()
        {
            if (_hasPath && !_stopped)
                transform.position = Vector3.MoveTowards(transform.position, _destination, speed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Keeps the name of the clip playing; there is nothing to draw.
    /// </summary>
    public class Animation : Behaviour
    {
        string _playing;

        public bool Play(string animation)
        {
            _playing = animation;
            return true;
        }

        public bool IsPlaying(string name)
        {
            return _playing == name;
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    /// <summary>
    /// Art is not part of the scripts: a sprite is a blank placeholder with a name.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }
}
