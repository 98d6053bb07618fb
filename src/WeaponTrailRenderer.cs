/*
 * Draws a ribbon between two weapon points as the weapon moves. Each StartAttack opens a new
 * TrailMesh. LateUpdate appends the points' positions, relative to reference, as Bezier-smoothed
 * vertex pairs, and OnRenderObject draws every mesh as GL quads translated back by reference.
 * StopAttack fades the newest mesh's alpha and then drops that mesh from the list.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class WeaponTrailRenderer : MonoBehaviour {
	
	public Transform pointA, pointB;
	
	public Transform reference;
	
	public Material material;
	
	public bool on = true;
	
	public int length = 20;
	public int quadsPerFrame = 10;
	
	public float fadeTime = 1;
	
	
	/// <summary>
	/// Vertices alternate between a and b, so each consecutive pair is one cross-section of the
	/// ribbon.
	/// </summary>
	internal class TrailMesh{
		internal class Point{
			public Vector3 a;
			public Vector3 b;
			public Vector3 ta;
			public Vector3 tb;
			
			public Point(Vector3 av, Vector3 tav, Vector3 bv, Vector3 tbv){
				a = av;
				b = bv;
				ta = tav;
				tb = tbv;
			}
		}
		
		public LinkedList<Vector3> vertices;
		public Point last = null;
		
		private int max;
		private int quadsPerFrame;
		
		public TrailMesh(int maxTrailQuads, int quads){
			// With length 20, max becomes 42 vertices, which is 21 cross-sections or 20 quads.
			maxTrailQuads++;
			vertices = new LinkedList<Vector3>();
			max = maxTrailQuads * 2;
			quadsPerFrame = quads;
		}
		
		public float lastTime = -1e2f;
		
		public Color fadeColor = Color.white;
		
		public void Clear(){
			vertices.Clear();
		}
		
		private void AddVertex(Vector3 a, Vector3 b){
			if(vertices.Count >= max){
				vertices.RemoveFirst();
				vertices.RemoveFirst();
			}
			
			vertices.AddLast(a);
			vertices.AddLast(b);
		}
		
		public void AddPoint(Vector3 a, Vector3 ta, Vector3 b, Vector3 tb, Color c){
			if(last != null){
				float za = (last.a - a).magnitude;
				float zb = (last.b - b).magnitude;
				
				// The control points sit a third of the chord along each tangent, so a move of 3
				// units puts them about 1 unit out.
				za *= 0.33f;
				zb *= 0.33f;
				
				float lnP2 = Bezier.bezierLengthPrecision;
				
				//ensures accurate length computation
				Bezier.bezierLengthPrecision = 0;
				
				Bezier ba = new Bezier(last.a, last.a + (za * last.ta), a - (za * ta), a);
				Bezier bb = new Bezier(last.b, last.b + (zb * last.tb), b - (zb * tb), b);
				
				//restore value
				Bezier.bezierLengthPrecision = lnP2;
				
				float max = quadsPerFrame;
				for(float i=0; i<max; i++){
					// Dividing by max-1 samples both ends, so a quadsPerFrame of 10 gives t values
					// of 0, 1/9, and so on up to 1.
					AddVertex(ba.Evaluate(i / (max-1)), bb.Evaluate(i / (max-1)));
				}
			}
			
			last = new Point(a, ta, b, tb);
		}
	}
	
	private LinkedList<TrailMesh> trail = new LinkedList<TrailMesh>();
	
	public void StartAttack(){
		trail.AddLast(new TrailMesh(length, quadsPerFrame));
		on = true;
	}
	
	public void StopAttack(){
		if(trail.Count > 0){
			StartCoroutine("Fade", trail.Last.Value);
		}
		on = false;
	}
	
	IEnumerator Fade(TrailMesh t){
		Timer timer = new Timer(fadeTime);
		while(timer){
			t.fadeColor.a = 1f - timer.progress;
			yield return null;
		}
		trail.Remove(t);
	}
	
	void OnRenderObject(){
		if((Camera.current.cullingMask & Utils.GetLayer(gameObject.layer)) == 0 || trail.Count == 0){
			return;
		}
		
		GL.PushMatrix();
		
		// Vertices were stored minus reference.position, so translating by it again makes the
		// trail follow the reference's movement but not its rotation.
		if(reference){
			GL.MultMatrix(Matrix4x4.TRS(reference.position, Quaternion.identity, Vector3.one));
		}
		
		for(int i=0; i<material.passCount; i++){
			material.SetPass(i);
			
			foreach(TrailMesh m in trail){
				if(m.vertices.Count < 4){
					continue;
				}
				
				GL.Begin(GL.QUADS);
				
				float t = 0;
				// For example, 22 vertices give 11 pairs and an increment of 1/11 along the
				// ribbon.
				float increment = 1f / (m.vertices.Count / 2f);
				
				GL.Color(m.fadeColor);
				// The loop steps two vertices at a time and stops at the last pair, joining each
				// cross-section to the next one.
				for(LinkedListNode<Vector3> node=m.vertices.First;
					node.Next.Next != null;
					node = node.Next.Next){
					
					GL.TexCoord(new Vector2(0f, t)); //need to include numbers up to 1, incrementing a designated number of times is the way to do it
					GL.Vertex(node.Value);
					
					GL.TexCoord(new Vector2(1f, t));
					GL.Vertex(node.Next.Value);
					
					t += increment;
					
					GL.TexCoord(new Vector2(1f, t));
					GL.Vertex(node.Next.Next.Next.Value);
					
					GL.TexCoord(new Vector2(0f, t));
					GL.Vertex(node.Next.Next.Value);
				}
				
				GL.End();
			}
		}
		
		GL.PopMatrix();
	}
	
	void LateUpdate(){
		if(on && trail.Count > 0){
			
			Vector3 referenceOffset = Vector3.zero;
			if(reference){
				referenceOffset = reference.position;
			}
			
			if(pointB != null) {
				trail.Last.Value.AddPoint(
					pointA.position - referenceOffset, pointA.right,
					pointB.position - referenceOffset, pointB.right,
					Color.white);
			}
		}
	}
}
