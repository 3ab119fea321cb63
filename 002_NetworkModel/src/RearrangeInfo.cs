/*
 * Serializable data for one route rearrange: the RouteChange to take, the cameras to show, a time
 * scale, and a runtime flag set when a matching QTE succeeds. The static RI2 accessors let generic
 * code such as CheckRearrange read those three values from each item. PursuitCamHolder plays the
 * camera list in order, holding each camera for its duration, and aims at the midpoint of two
 * transforms.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class RearrangeInfo {
	[System.Serializable]
	public class RearrangeCamera {
		public Camera	cam;
		public float	duration;
	}
	
	public RouteChange			rearrange;
	public List<RearrangeCamera> cams;
	public float				timeScale = 1f;
	/// <summary>
	/// Not public, so Unity does not serialize it; it starts false on each loaded instance.
	/// </summary>
	internal bool				activated;
	
	
	static public float RI2TimeScale(RearrangeInfo r) {return r.timeScale;}
	static public RouteChange RI2Route(RearrangeInfo r) {return r.rearrange;}
	static public bool RI2State(RearrangeInfo r) {return r.activated;}
	
	internal class PursuitCamHolder : RearrangeController.CameraHolder {
		Transform t1;
		Transform t2;
		List<RearrangeCamera> cams;
		float duration;
		
		public PursuitCamHolder(Transform t1, Transform t2) {
			this.t1 = t1;
			this.t2 = t2;
		}
		
		void setNextCam(bool activate) {
			if(cams.Count < 1)
				return;
			
			var next = cams[cams.Count - 1];
			
			if(camera) {
				CamerasStack.Pop(camera);
				camState = null;
			}
			
			camera = next.cam;
			if(activate)
				camState = CamerasStack.Push(camera);
			duration = next.duration;
			
			cams.RemoveAt(cams.Count-1);
		}
		
		internal void Setup(List<RearrangeCamera> cams) {
			this.cams = new List<RearrangeCamera>(cams);
			this.cams.Reverse();
			
			setNextCam(false);
		}
		
		public override void Update(float dt) {
			if(duration > 0.0f) {
				duration -= dt;
				if(duration <= 0.0f)
					setNextCam(true);
			}
			base.Update(dt);
		}
		
		public override Vector3 Poi() {
			return (t1.position + t2.position)*0.5f;
		}
	}
}
