// Stands in for UnityEngine.Transform and RectTransform: the parent/child tree and local/world placement.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps a parent/child tree of transforms, each storing local position, rotation and scale;
    /// world position, rotation and lossyScale are recomputed up the parent chain on every read,
    /// and the setters and SetParent convert world values back into the parent's local frame.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => par == null ? lp : par.position + par.rotation * Vector3.Scale(par.lossyScale, lp);
            set => lp = par == null ? value : Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.lossyScale);
        }
        public Quaternion rotation
        {
            get => par == null ? lr : par.rotation * lr;
            set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;
        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) lr = lr * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public Transform parent => par;
        public Transform root { get { Transform t = this; while (t.par != null) t = t.par; return t; } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            Vector3 wp = position, wsc = lossyScale; Quaternion wr = rotation;
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? wsc : Div(wsc, p.lossyScale); }
            Engine.Sync(gameObject, true);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
