/*
 * Keeps the attached camera's depth-texture flag in step with RenderDepth, reapplying it on enable
 * and after each inspector edit.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class TCP2_CameraDepth : MonoBehaviour
{
	// Render camera depth texture

	public bool RenderDepth = true;

	void OnEnable()
	{
		SetCameraDepth();
	}
		
	void OnValidate ()
	{
		SetCameraDepth();
	}

	void SetCameraDepth()
	{
		Camera cam = GetComponent<Camera>();

		if (RenderDepth)
		{
			cam.depthTextureMode |= DepthTextureMode.Depth;
		}
		else
		{
			cam.depthTextureMode &= ~DepthTextureMode.Depth;
		}
	}
}
