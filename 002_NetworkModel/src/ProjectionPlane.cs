using UnityEngine;

/// <summary>
/// A plane given by an origin and two in-plane axes, which need not be unit length or orthogonal.
/// </summary>
public class ProjectionPlane {
	private Vector3 _origin;
	private Vector3 _axisX;
	private Vector3 _axisY;
	private Vector3 _normal;

	public ProjectionPlane(Vector3 origin, Vector3 axisX, Vector3 axisY) {
		this._origin = origin;
		this._axisX = axisX;
		this._axisY = axisY;

		_normal = Vector3.Cross(_axisX, _axisY).normalized;
	}

	public Vector2 intersectRay(Ray ray) {
		// the ray is parametrized as position(t) = ray.origin + t * ray.direction,
		// so we first compute the parameter value that corresponds to the point of intersection
		float t = Vector3.Dot(_origin - ray.origin, _normal) / Vector3.Dot(ray.direction, _normal);
		// then we use that value to get the position of the intersection
		Vector3 intersection = ray.origin + t*ray.direction;
		Vector3 intersectionInPlane = intersection - _origin;
		// we have to come up with the coordinates of this position in our 2D coordinate system:
		// origin, axisX, axisY; to do so, we solve the 2x2 system given by the dot products with axisX and axisY
		float xx = Vector3.Dot(_axisX, _axisX);
		float xy = Vector3.Dot(_axisX, _axisY);
		float yy = Vector3.Dot(_axisY, _axisY);
		float px = Vector3.Dot(intersectionInPlane, _axisX);
		float py = Vector3.Dot(intersectionInPlane, _axisY);
		float det = xx * yy - xy * xy;
		float xInPlane = (px * yy - py * xy) / det;
		float yInPlane = (py * xx - px * xy) / det;

		return new Vector2(xInPlane, yInPlane);
	}

	public Matrix4x4 worldToDecal(Vector2 centerInPlane, Vector2 sizeInMeters, float angle) {
		// rotate the plane around its normal by the specified angle
		Quaternion rotation = Quaternion.AngleAxis(angle, _normal);
		// compute the position of the center of the decal in world space
		Vector3 centerInWorld = _origin + _axisX * centerInPlane.x + _axisY * centerInPlane.y;
		// normalize the X and Y axes (so we are in decal space)
		// and rotate them around the normal to the decal
		Vector3 rotatedX = rotation * (0.5f * _axisX.normalized / sizeInMeters.x);
		// The halving and the 0.5 added below map the decal extent onto the range 0 to 1, with the
		// decal centre at 0.5.
		Vector3 rotatedY = rotation * (0.5f * _axisY.normalized / sizeInMeters.y);
		// Z axis is parallel to the normal of the decal surface
		Vector3 rotatedZ = _normal;

		// compute the resulting world-to-decal space matrix
		Matrix4x4 worldToDecal = new Matrix4x4();
		worldToDecal.SetRow(0, new Vector4(rotatedX.x, rotatedX.y, rotatedX.z, 0.5f - Vector3.Dot(rotatedX, centerInWorld)));
		worldToDecal.SetRow(1, new Vector4(rotatedY.x, rotatedY.y, rotatedY.z, 0.5f - Vector3.Dot(rotatedY, centerInWorld)));
		// Z is the signed distance along the normal from the decal centre, and it is not scaled.
		worldToDecal.SetRow(2, new Vector4(rotatedZ.x, rotatedZ.y, rotatedZ.z, -Vector3.Dot(rotatedZ, centerInWorld)));
		worldToDecal.SetRow(3, new Vector4(0.0f, 0.0f, 0.0f, 1.0f));

		return worldToDecal;
	}
}
