// Stand-in for UnityEngine physics internals: box, sphere and capsule shape math (rays, sweeps, overlaps, penetration).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only boxes, spheres and capsules are modelled, so any collider geometry outside these three
    /// kinds cannot be tested here, unlike Unity, which also queries and simulates mesh, terrain
    /// and wheel colliders.
    /// </summary>
    internal enum ShapeKind { None, Box, Sphere, Capsule }

    internal struct PhysShape
    {
        public ShapeKind kind;
        public Vector3 center, half, a, b;
        public Quaternion rot;
        public float radius;

        public static PhysShape Box(Vector3 c, Quaternion q, Vector3 h) => new PhysShape { kind = ShapeKind.Box, center = c, rot = q, half = h };
        public static PhysShape Sphere(Vector3 c, float r) => new PhysShape { kind = ShapeKind.Sphere, center = c, a = c, b = c, radius = r, rot = Quaternion.identity };
        public static PhysShape Capsule(Vector3 p0, Vector3 p1, float r) => new PhysShape { kind = ShapeKind.Capsule, center = (p0 + p1) * 0.5f, a = p0, b = p1, radius = r, rot = Quaternion.identity };

        public bool IsRound => kind == ShapeKind.Sphere || kind == ShapeKind.Capsule;

        public Bounds Aabb()
        {
            switch (kind)
            {
                case ShapeKind.Box:
                    Vector3 ax = rot * Vector3.right, ay = rot * Vector3.up, az = rot * Vector3.forward;
                    Vector3 e = new Vector3(
                        Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
                        Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
                        Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
                    return new Bounds(center, e * 2f);
                case ShapeKind.Sphere:
                case ShapeKind.Capsule:
                    var bb = new Bounds(a, Vector3.zero);
                    bb.Encapsulate(b);
                    bb.Expand(radius * 2f);
                    return bb;
            }
            return new Bounds(center, Vector3.zero);
        }
    }

    internal static class PhysMath
    {
        const float Eps = 1e-6f;

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float d = Vector3.Dot(ab, ab);
            if (d < Eps) return a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / d);
            return a + ab * t;
        }

        public static void ClosestSegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= Eps && e <= Eps) { c1 = p1; c2 = p2; return; }
            if (a <= Eps) { s = 0f; t = Mathf.Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= Eps) { t = 0f; s = Mathf.Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), den = a * e - b * b;
                    s = den > Eps ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s; c2 = p2 + d2 * t;
        }

        // Closest point of the solid shape to p (p itself when inside).
        public static Vector3 ClosestPoint(in PhysShape s, Vector3 p)
        {
            switch (s.kind)
            {
                case ShapeKind.Box:
                    Vector3 l = Quaternion.Inverse(s.rot) * (p - s.center);
                    l = new Vector3(Mathf.Clamp(l.x, -s.half.x, s.half.x), Mathf.Clamp(l.y, -s.half.y, s.half.y), Mathf.Clamp(l.z, -s.half.z, s.half.z));
                    return s.center + s.rot * l;
                case ShapeKind.Sphere:
                case ShapeKind.Capsule:
                    Vector3 q = ClosestOnSegment(s.a, s.b, p);
                    Vector3 v = p - q;
                    float m = v.magnitude;
                    return m <= s.radius ? p : q + v * (s.radius / m);
            }
            return p;
        }

        public static float PointDistance(in PhysShape s, Vector3 p) => (ClosestPoint(s, p) - p).magnitude;

        // Parameter on segment a-b closest to the box (distance is convex along the segment).
        static float SegmentBoxParam(Vector3 a, Vector3 b, in PhysShape box)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointDistance(box, Vector3.LerpUnclamped(a, b, m1)) <= PointDistance(box, Vector3.LerpUnclamped(a, b, m2))) hi = m2; else lo = m1;
            }
            return (lo + hi) * 0.5f;
        }

        static void CoreClosest(in PhysShape round, in PhysShape other, out Vector3 onCore, out Vector3 onOther)
        {
            if (other.kind == ShapeKind.Box)
            {
                onCore = Vector3.LerpUnclamped(round.a, round.b, SegmentBoxParam(round.a, round.b, other));
                onOther = ClosestPoint(other, onCore);
            }
            else ClosestSegmentSegment(round.a, round.b, other.a, other.b, out onCore, out onOther);
        }

        public static bool Overlap(in PhysShape s1, in PhysShape s2)
        {
            if (s1.kind == ShapeKind.None || s2.kind == ShapeKind.None) return false;
            if (!s1.Aabb().Intersects(s2.Aabb())) return false;
            if (s1.IsRound)
            {
                CoreClosest(s1, s2, out var c, out var o);
                float r = s1.radius + (s2.IsRound ? s2.radius : 0f);
                return (c - o).sqrMagnitude <= r * r;
            }
            if (s2.IsRound) return Overlap(s2, s1);
            return BoxBox(s1, s2, out _, out _);
        }

        static bool BoxBox(in PhysShape A, in PhysShape B, out Vector3 axisOut, out float depth)
        {
            Vector3[] ua = { A.rot * Vector3.right, A.rot * Vector3.up, A.rot * Vector3.forward };
            Vector3[] ub = { B.rot * Vector3.right, B.rot * Vector3.up, B.rot * Vector3.forward };
            Vector3 T = B.center - A.center;
            depth = float.MaxValue; axisOut = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 L = i < 3 ? ua[i] : i < 6 ? ub[i - 3] : Vector3.Cross(ua[(i - 6) / 3], ub[(i - 6) % 3]);
                float len = L.magnitude;
                if (len < 1e-4f) continue;
                L /= len;
                float ra = A.half.x * Math.Abs(Vector3.Dot(ua[0], L)) + A.half.y * Math.Abs(Vector3.Dot(ua[1], L)) + A.half.z * Math.Abs(Vector3.Dot(ua[2], L));
                float rb = B.half.x * Math.Abs(Vector3.Dot(ub[0], L)) + B.half.y * Math.Abs(Vector3.Dot(ub[1], L)) + B.half.z * Math.Abs(Vector3.Dot(ub[2], L));
                float dist = Vector3.Dot(T, L);
                float ov = ra + rb - Math.Abs(dist);
                if (ov < 0f) return false;
                if (ov < depth) { depth = ov; axisOut = dist > 0 ? -L : L; }
            }
            return true;
        }

        // Direction and distance that move s1 out of s2.
        public static bool Penetration(in PhysShape s1, in PhysShape s2, out Vector3 dir, out float dist)
        {
            dir = Vector3.zero; dist = 0f;
            if (s1.kind == ShapeKind.None || s2.kind == ShapeKind.None) return false;
            if (s1.IsRound)
            {
                CoreClosest(s1, s2, out var c, out var o);
                if (s2.IsRound)
                {
                    Vector3 v = c - o; float m = v.magnitude, r = s1.radius + s2.radius;
                    if (m >= r) return false;
                    dir = m > Eps ? v / m : Vector3.up; dist = r - m; return true;
                }
                Vector3 w = c - o; float mm = w.magnitude;
                if (mm > Eps)
                {
                    if (mm >= s1.radius) return false;
                    dir = w / mm; dist = s1.radius - mm; return true;
                }
                Vector3 l = Quaternion.Inverse(s2.rot) * (c - s2.center);
                int ax = 0; float best = float.MaxValue;
                for (int i = 0; i < 3; i++) { float pen = s2.half[i] - Math.Abs(l[i]); if (pen < best) { best = pen; ax = i; } }
                Vector3 n = Vector3.zero; n[ax] = l[ax] >= 0 ? 1f : -1f;
                dir = s2.rot * n; dist = best + s1.radius; return true;
            }
            if (s2.IsRound)
            {
                if (!Penetration(s2, s1, out dir, out dist)) return false;
                dir = -dir; return true;
            }
            return BoxBox(s1, s2, out dir, out dist);
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
            if (cc < 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            n = r > Eps ? (o + d * t - c) / r : -d;
            return true;
        }

        static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            if ((ClosestOnSegment(a, b, o) - o).sqrMagnitude < r * r) return false;
            Vector3 ba = b - a, oa = o - a;
            float baba = Vector3.Dot(ba, ba);
            if (baba > Eps)
            {
                float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
                float k2 = baba - bard * bard, k1 = baba * rdoa - baoa * bard, k0 = baba * oaoa - baoa * baoa - r * r * baba;
                if (k2 > Eps)
                {
                    float h = k1 * k1 - k2 * k0;
                    if (h < 0f) return false;
                    float tt = (-k1 - (float)Math.Sqrt(h)) / k2, y = baoa + tt * bard;
                    if (y > 0f && y < baba && tt >= 0f)
                    {
                        t = tt; n = (oa + d * tt - ba * (y / baba)) / r; return true;
                    }
                }
            }
            bool hit = false; t = float.MaxValue;
            if (RaySphere(o, d, a, r, out var t1, out var n1)) { hit = true; t = t1; n = n1; }
            if (RaySphere(o, d, b, r, out var t2, out var n2) && t2 < t) { hit = true; t = t2; n = n2; }
            return hit;
        }

        static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Quaternion q, Vector3 h, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            Quaternion iq = Quaternion.Inverse(q);
            Vector3 lo = iq * (o - c), ld = iq * d;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > h[i]) return false; continue; }
                float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            Vector3 ln = Vector3.zero; ln[axis] = ld[axis] > 0 ? -1f : 1f;
            t = tmin; n = q * ln;
            return true;
        }

        static bool RayRoundedBox(Vector3 o, Vector3 d, in PhysShape s, float r, out float t, out Vector3 n)
        {
            t = float.MaxValue; n = Vector3.zero;
            if (PointDistance(s, o) < r) return false;
            bool hit = false;
            for (int i = 0; i < 3; i++)
            {
                Vector3 h = s.half; h[i] += r;
                if (RayBox(o, d, s.center, s.rot, h, out var tb, out var nb) && tb < t) { hit = true; t = tb; n = nb; }
            }
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) % 3, k = (i + 2) % 3;
                for (int sj = -1; sj <= 1; sj += 2)
                    for (int sk = -1; sk <= 1; sk += 2)
                    {
                        Vector3 p0 = Vector3.zero; p0[i] = -s.half[i]; p0[j] = sj * s.half[j]; p0[k] = sk * s.half[k];
                        Vector3 p1 = p0; p1[i] = s.half[i];
                        if (RayCapsule(o, d, s.center + s.rot * p0, s.center + s.rot * p1, r, out var tc, out var nc) && tc < t) { hit = true; t = tc; n = nc; }
                    }
            }
            return hit;
        }

        // Sweeps a sphere of radius r from o along unit d; origin already touching = no hit.
        public static bool Cast(in PhysShape s, Vector3 o, Vector3 d, float r, float max, out float t, out Vector3 n, out Vector3 point)
        {
            t = 0f; n = Vector3.zero; point = Vector3.zero;
            bool hit;
            switch (s.kind)
            {
                case ShapeKind.Box: hit = r > 0f ? RayRoundedBox(o, d, s, r, out t, out n) : RayBox(o, d, s.center, s.rot, s.half, out t, out n); break;
                case ShapeKind.Sphere: hit = RaySphere(o, d, s.center, s.radius + r, out t, out n); break;
                case ShapeKind.Capsule: hit = RayCapsule(o, d, s.a, s.b, s.radius + r, out t, out n); break;
                default: return false;
            }
            if (!hit || t > max) return false;
            n = n.normalized;
            point = o + d * t - n * r;
            return true;
        }
    }
}
