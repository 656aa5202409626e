// Stand-in for the engine's built-in components and assets: Camera, Renderer, SpriteRenderer,
// Sprite, AudioClip, AudioSource, Animator, ParticleSystem, Collider2D, BoxCollider2D and
// Physics2D. What would be heard is reported instead.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        // The active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.tag == "MainCamera" && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Orthographic: the screen's height spans twice orthographicSize.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / Screen.height;
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// Bounds are this size around the transform position, whatever the sprite or scale, unlike
        /// Unity, where they follow the drawn geometry.
        /// </summary>
        public Vector3 size = new Vector3(1, 1, 0);

        public Bounds bounds
        {
            get { return new Bounds(transform.position, size); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            StandIns.Report.Say("sound: " + clip.name);
        }

        public void Play()
        {
            isPlaying = true;
            StandIns.Report.Say("music: plays " + (clip ? clip.name : "nothing"));
        }

        public void Stop()
        {
            isPlaying = false;
            StandIns.Report.Say("music: stops " + (clip ? clip.name : "nothing"));
        }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }
    }

    public class ParticleSystem : Component
    {
        public int emitted;

        public void Emit(int count)
        {
            emitted += count;
            StandIns.Report.Say("particles: " + count);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal bool Contains(Vector2 point)
        {
            Vector3 p = transform.position;
            Vector3 s = transform.lossyScale;
            return System.Math.Abs(point.x - (p.x + offset.x)) <= size.x * s.x / 2f
                && System.Math.Abs(point.y - (p.y + offset.y)) <= size.y * s.y / 2f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;

        public Transform transform
        {
            get { return collider ? collider.transform : null; }
        }
    }

    public static class Physics2D
    {
        // A point query: the enabled box collider of an active object that holds the point and is
        // nearest the camera (lowest z); an empty hit when there is none.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored and only box colliders are tested, unlike Unity, which
            // casts along the direction and can hit any 2D collider.
            RaycastHit2D hit = new RaycastHit2D();
            hit.point = origin;
            float best = float.MaxValue;
            foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (box.enabled && box.Contains(origin) && box.transform.position.z < best)
                {
                    best = box.transform.position.z;
                    hit.collider = box;
                }
            }
            return hit;
        }
    }
}
