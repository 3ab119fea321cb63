/*
 * Keeps a list of named actions: Add appends even when the name already exists, Remove drops every
 * entry with that name, and Execute runs only the first match, doing nothing when there is none.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CallbackAction : MonoBehaviour {
	List<Tuple<string, Action> > actions = new List<Tuple<string, Action>>();
	
	public void Add(string name, Action act) {
		actions.Add(Tuple.Create(name, act));
	}
	
	public void Remove(string name) {
		actions.RemoveAll((Tuple<string, Action> act) => act._1 == name);
	}
	
	public void Execute(string name) {
		var found = actions.Find((Tuple<string, Action> act) => act._1 == name);
		if(found != null)
			found._2();
	}
}
