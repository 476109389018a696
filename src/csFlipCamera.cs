using UnityEngine;

public class csFlipCamera : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Mirroring the projection on x gives a rear-view-mirror image; resetting first stops the flip
	/// building up every frame.
	/// </summary>
	void OnPreCull () {
     		camera.ResetWorldToCameraMatrix ();
     		camera.ResetProjectionMatrix ();
     		camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale (new Vector3 (-1,1,1));
     	}
     	/// <summary>
     	/// The mirrored projection reverses triangle winding, so backface culling is swapped while
     	/// this camera renders and restored afterwards.
     	/// </summary>
     	void OnPreRender () {
     		GL.SetRevertBackfacing (true);
     	}
     	//Cleanup after rendering the mirror.
     	void OnPostRender () {
     		GL.SetRevertBackfacing (false);
     	}	
}
