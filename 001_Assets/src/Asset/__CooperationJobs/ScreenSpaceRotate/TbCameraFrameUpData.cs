/*
 * Immutable pair of a bounding box and a separate center point, both fixed at construction because
 * the setters are private.
 */
using UnityEngine;
using Oblavel;

public class TbCameraFrameUpData {

	public  TbCameraFrameUpData(Bounds bound , Vector3 subCenter)
	{
		P_BoundingBox = bound;
		P_Substantial_Center = subCenter;
	}

	public  Bounds  P_BoundingBox     { get; private set; }
	public  Vector3 P_Substantial_Center { get; private set; }
	
}
