// Stand-in for the Unity engine: Transform (position, rotation and scale in a parent hierarchy) and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum Space { World, Self }

public class Transform : Component, IEnumerable {
	Vector3 lp;
	Quaternion lr = Quaternion.identity;
	Vector3 ls = Vector3.one;
	[NonSerialized] internal Transform p;
	[NonSerialized] internal List<Transform> kids = new List<Transform>();

	public Vector3 localPosition { get => lp; set => lp = value; }
	public Quaternion localRotation { get => lr; set => lr = value; }
	public Vector3 localScale { get => ls; set => ls = value; }
	public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
	public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
	public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
	public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
	public Vector3 right => rotation * Vector3.right;
	public Vector3 up => rotation * Vector3.up;

	public Transform parent { get => p; set => SetParent(value); }
	public Transform root => p == null ? this : p.root;
	public int childCount => kids.Count;
	public Transform GetChild(int index) => kids[index];
	/// <summary>
	/// Children are listed from a copy taken when the loop starts, so reparenting them inside a
	/// foreach still visits each one; Unity walks the live child list by index and can skip some.
	/// </summary>
	public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

	public void SetParent(Transform parent, bool worldPositionStays = true) {
		Vector3 wp = position, ws = lossyScale;
		Quaternion wr = rotation;
		p?.kids.Remove(this);
		p = parent;
		parent?.kids.Add(this);
		if (worldPositionStays) {
			position = wp;
			rotation = wr;
			ls = p == null ? ws : Divide(ws, p.lossyScale);
		}
		go.Refresh();
	}

	public Transform Find(string n) {
		Transform t = this;
		foreach (string part in n.Split('/')) {
			t = t.kids.Find(k => k.name == part);
			if (t == null) break;
		}
		return t;
	}

	public Vector3 TransformPoint(Vector3 v) {
		v = lr * Vector3.Scale(ls, v) + lp;
		return p == null ? v : p.TransformPoint(v);
	}
	public Vector3 InverseTransformPoint(Vector3 v) {
		if (p != null) v = p.InverseTransformPoint(v);
		return Divide(Quaternion.Inverse(lr) * (v - lp), ls);
	}

	public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) { Turn(Quaternion.Euler(eulers), relativeTo); }
	public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { Turn(Quaternion.AngleAxis(angle, axis), relativeTo); }
	void Turn(Quaternion q, Space relativeTo) {
		if (relativeTo == Space.Self) lr = lr * q;
		else rotation = q * rotation;
	}

	// Takes the place of the transform it replaces (AddComponent<RectTransform>).
	internal void Take(Transform old) {
		lp = old.lp;
		lr = old.lr;
		ls = old.ls;
		p = old.p;
		kids = old.kids;
		foreach (Transform k in kids) k.p = this;
		if (p != null) p.kids[p.kids.IndexOf(old)] = this;
		old.dead = true;
	}

	static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
}

public class RectTransform : Transform {
	/// <summary>
	/// A plain field here that never moves localPosition, unlike Unity, where setting it
	/// repositions the transform.
	/// </summary>
	public Vector2 anchoredPosition;
	public Vector2 pivot = new Vector2(0.5f, 0.5f);
}
