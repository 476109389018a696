using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One road piece: the poses of each step, the markers csPieceRoad sets on it, and its ground
/// strips, whose tags tell the wheels what they stand on.
/// </summary>
public class CPiece
{
	public Vector3 LastPos = Vector3.zero;
	public Vector3 LastEuler = Vector3.zero;
	public Vector3 CutBackPos = Vector3.zero;
	public Vector3 CutBackEuler = Vector3.zero;
	public Vector3 MiddlePos = Vector3.zero;
	public Vector3 MiddleEuler = Vector3.zero;

	List<Vector3> LPoses = new List<Vector3>();
	List<Vector3> RPoses = new List<Vector3>();
	List<Vector3> LMPoses = new List<Vector3>();
	List<Vector3> RMPoses = new List<Vector3>();
	List<Vector3> LCPoses = new List<Vector3>();
	List<Vector3> RCPoses = new List<Vector3>();
	List<Vector3> LFPoses = new List<Vector3>();
	List<Vector3> RFPoses = new List<Vector3>();

	/// <summary>
	/// Keeps one step's strip edges: the road edges, the outer lane edges, the centre line and
	/// the far field. The last pose added is where the next piece starts.
	/// </summary>
	public void AddStepPoses(Vector3 pos, Vector3 lpos, Vector3 rpos, Vector3 lmpos, Vector3 rmpos, Vector3 lcpos, Vector3 rcpos, Vector3 lwpos, Vector3 rwpos, Vector3 lfpos, Vector3 rfpos, Vector3 euler)
	{
		LPoses.Add(lpos);
		RPoses.Add(rpos);
		LMPoses.Add(lmpos);
		RMPoses.Add(rmpos);
		LCPoses.Add(lcpos);
		RCPoses.Add(rcpos);
		LFPoses.Add(lfpos);
		RFPoses.Add(rfpos);

		LastPos = pos;
		LastEuler = euler;
	}

	/// <summary>
	/// The left lane (centre line to outer lane edge) is ROADL and the right one ROADR; the
	/// fields beyond the road edges are GrassL and GrassR.
	/// </summary>
	public void GenerateMesh()
	{
		MakeStrip("ROADL", LCPoses, LMPoses);
		MakeStrip("ROADR", RCPoses, RMPoses);
		MakeStrip("GrassL", LPoses, LFPoses);
		MakeStrip("GrassR", RPoses, RFPoses);
	}

	/// <summary>
	/// Two triangles between each step and the next, with a collider on the same mesh.
	/// </summary>
	void MakeStrip(string tag, List<Vector3> inner, List<Vector3> outer)
	{
		Vector3[] vertices = new Vector3[inner.Count * 2];
		int[] triangles = new int[System.Math.Max(inner.Count - 1, 0) * 6];
		for (int i = 0; i < inner.Count; i++)
		{
			vertices[i * 2] = inner[i];
			vertices[i * 2 + 1] = outer[i];
			if (i + 1 < inner.Count)
			{
				triangles[i * 6] = i * 2;
				triangles[i * 6 + 1] = i * 2 + 1;
				triangles[i * 6 + 2] = i * 2 + 2;
				triangles[i * 6 + 3] = i * 2 + 1;
				triangles[i * 6 + 4] = i * 2 + 3;
				triangles[i * 6 + 5] = i * 2 + 2;
			}
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;

		GameObject strip = new GameObject(tag);
		strip.tag = tag;
		strip.AddComponent<MeshFilter>().mesh = mesh;
		strip.AddComponent<MeshCollider>().sharedMesh = mesh;
	}
}
