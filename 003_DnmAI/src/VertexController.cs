/*
 * Lets child transforms act as handles for a mesh's vertices. In the editor, CreateVertices adds
 * one child per vertex of the shared mesh at that vertex's position; at run time Awake collects
 * the children sorted by name, and Update copies their local positions into the mesh's vertices
 * whenever the counts match.
 */
using UnityEngine;
using System.Collections.Generic;

public class VertexController : MonoBehaviour 
{	
	//-----------------------------------
	// Properties
	//-----------------------------------
	private Mesh mesh;
	private Vector3[] verts;
	private List<Transform> handles;
	
	//-----------------------------------
	// User Events
	//-----------------------------------
	private void Awake()
	{
		var meshFilter = GetComponent<MeshFilter>();
		if(meshFilter!=null)
		{
			// Reading MeshFilter.mesh gives this object its own mesh instance, so edits leave the
			// shared asset unchanged.
			mesh = meshFilter.mesh;
			verts = mesh.vertices;
			handles = FindHandles();
		}
	}
	
	//-----------------------------------
	// Operations
	//-----------------------------------	
	[ContextMenu("Create Vertices")]
	public void CreateVertices()
	{
		CleanVertices();
		
		var trans = transform;
		var sharedMesh = GetComponent<MeshFilter>().sharedMesh;
		var verts = sharedMesh.vertices;
		int length = verts.Length;
		
		for(int i = 0;i<length;i++)
		{
			// Zero-padded names such as 007 keep name order equal to vertex order in FindHandles
			// for up to 1000 vertices.
			var obj = new GameObject(string.Format("{0:000}",i));
			obj.transform.parent = trans;
			obj.transform.localPosition = verts[i];
			obj.transform.localScale = Vector3.one;
		}
	}
	
	[ContextMenu("Delete Vertices")]
	public void CleanVertices()
	{
		var trans = transform;
		while(trans.childCount>0)
		{
			// Every child is destroyed, not only handles made by CreateVertices.
			DestroyImmediate(trans.GetChild(0).gameObject);
		}
	}
	
	private List<Transform> FindHandles()
	{
		List<Transform> list = new List<Transform>();
		var trans = transform;
		int count = trans.childCount;
		for(int i=0;i<count;i++)
		{
			list.Add(trans.GetChild(i));
		}
		list.Sort(delegate(Transform x, Transform y) 
		          { 
			return x.name.CompareTo(y.name); 
		});
		return list;
	}

	private void Update()
	{
		if(handles==null || verts==null)
		{
			return;
		}
		
		if(handles.Count!=verts.Length)
		{
			return;
		}
		
		int length = verts.Length;
		for(int i = 0;i<length;i++)
		{
			verts[i] = handles[i].transform.localPosition;
		}
		
		mesh.vertices = verts;
		mesh.RecalculateBounds();
	}
}
