/*
 * Samples the named car every physics step while it has an obstacle, storing track position,
 * elapsed time, track id and world position, and writes the samples to fileName as a
 * Thrift-serialized CarWay. With pursuitDriven set and a QteManager on the same object, it presses
 * the current QTE's controls through the car's EventsProxy. If there is no QteManager, it switches
 * the given CollisionAvoid to AI rearrange mode and turns pursuit driving off.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;


public class PositionRecorder : MonoBehaviour {
	public string carName = "player";
	CarDragRace car;
	
	public enum Reaction {
		SpeedyGonzalez,
		TrueEstonian,
	}
	
	public		bool				pursuitDriven;
	public		string				fileName;
	public		Reaction			reaction;
	public		CollisionAvoid		aiComp;
	QteManager						qte;
	List<drive_stuff.CarPosition>	way;
	EventsProxy						proxy;
	float							timer;
	TrackSteering					controller;
	
	
	void Awake() {
		if(pursuitDriven) {
			qte = gameObject.GetComponent<QteManager>();
			if(qte == null) {
				if(aiComp != null) {
					aiComp.mode = CollisionAvoid.Mode.AI_REARRANGE;
				}
				pursuitDriven = false;
			}
			else
				proxy = EventsProxy.holder.Resolve(carName);
		}
	}
	
	void Start() {
		timer = 0;
		car = CarDragRace.holder.Resolve(carName);
		way = new List<drive_stuff.CarPosition>();
	}
	
	void DoAction() {
		if(proxy == null)
			return;
		foreach(var ctrl in qte.Action.controls) {
			proxy.OnPress(Race.Control2Event(ctrl), true, 1f);
		}
	}
	
	void FixedUpdate() {
		if(pursuitDriven && qte.InAction) {
			if(reaction == Reaction.SpeedyGonzalez)
				DoAction();
			else {
				// TrueEstonian presses only when the action's end time is within about 1.1 fixed
				// steps of the recorder timer. With a 0.02 s step, timer 4.99 and to 5.01, 5.01 <
				// 5.012 is true, so it presses. Note that timer advances only while the car has an
				// obstacle.
				if((qte.Action.to < (timer + Time.fixedDeltaTime*1.1f)))
					DoAction();
			}
		}
		if(car.obstacle != null) {
			if(!controller)
				controller = car.GetController<TrackSteering>();
			else if(controller.IsFinished()) {
				// OnDestroy is called here to write the file and null the list. The engine's own
				// later OnDestroy call then finds way null and does not write again.
				OnDestroy();
				enabled = false;
				return;
			}
			timer += Time.fixedDeltaTime;
			Vector3 pos = car.transform.position;
			way.Add(new drive_stuff.CarPosition(car.obstacle.Position(),
				timer, car.obstacle.TrackId(),
				new drive_stuff.Position3d(pos.x, pos.y, pos.z)));
		}
	}
	
	void OnDestroy() {
		if(way != null && way.Count > 0) {
			File.WriteAllBytes(fileName, Thrift.Transport.TMemoryBuffer.Serialize(new drive_stuff.CarWay(way)));
		}
		way = null;
	}
}
