using UnityEngine;

public partial class ParametersDrivenCameraController
{
	/// <summary>
	/// Race placement beside the player's front point (the race runs along +x): height y, side offset z,
	/// slid along x toward the opponent — forward when the opponent leads (up to deltaXRightMax, pulled
	/// further out and up by the right-side maxima), back when it trails (up to deltaXLeftMax). poiDeltaX
	/// moves the look point the same way, plus the nitro look-ahead. Returns the signed slide, negative
	/// when the camera has moved back.
	/// </summary>
	private float computeCameraPositionPoiDeltaX(ref Vector3 cameraPosition, ref float poiDeltaX, float nitroPoiOffset)
	{
		Vector3 near = _nearPoint != null ? _nearPoint.position : Vector3.zero;
		float lead = _farPoint != null ? _farPoint.position.x - near.x : 0f;

		float deltaX, deltaY, deltaZ;
		if (lead >= 0f)
		{
			deltaX = Mathf.Min(lead * deltaXRightFactor, deltaXRightMax);
			float k = deltaXRightMax > 0f ? deltaX / deltaXRightMax : 0f;
			deltaY = deltaYRightMax * k;
			deltaZ = -deltaZRightMax * k;
			poiDeltaX = deltaXRightPoiMax * k;
		}
		else
		{
			deltaX = -Mathf.Min(-lead * deltaXLeftFactor, deltaXLeftMax);
			float k = deltaXLeftMax > 0f ? -deltaX / deltaXLeftMax : 0f;
			deltaY = deltaYLeftMax * k;
			deltaZ = 0f;
			poiDeltaX = -deltaXLeftPoiMax * k;
		}

		poiDeltaX += nitroPoiOffset;
		cameraPosition = new Vector3(near.x + deltaX, y + deltaY, near.z + z + deltaZ);
		return deltaX;
	}
}
