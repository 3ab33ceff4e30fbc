// Stand-in for the iTween library: MoveTo(GameObject, Vector3, float) as the game's scripts call
// it. The object's world position goes linearly to the given one over the time, stepped once a
// frame from Engine.OnFrame while the object is active; a newer move of the same object replaces
// the older one, and a destroyed object's move is dropped.
using System.Collections.Generic;
using UnityEngine;

public static class iTween
{
    private sealed class Move
    {
        public GameObject target;
        public Vector3 from, to;
        public float time, elapsed;
        public bool started;
    }

    private static readonly List<Move> moves = new List<Move>();
    private static bool hooked;

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        if (!hooked)
        {
            hooked = true;
            Engine.OnFrame += Step;
        }
        moves.RemoveAll(m => m.target == target);
        moves.Add(new Move { target = target, to = position, time = time });
    }

    private static void Step()
    {
        float dt = Time.deltaTime;
        foreach (var m in moves.ToArray())
        {
            if (m.target == null)
            {
                moves.Remove(m);
                continue;
            }
            if (!m.target.activeInHierarchy)
                continue;
            var tr = m.target.transform;
            if (!m.started)
            {
                m.started = true;
                m.from = tr.position;
            }
            m.elapsed += dt;
            if (m.elapsed >= m.time)
            {
                tr.position = m.to;
                moves.Remove(m);
            }
            else
            {
                tr.position = Vector3.Lerp(m.from, m.to, m.elapsed / m.time);
            }
        }
    }
}
