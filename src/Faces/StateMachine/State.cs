/*
 * A state machine node, holding its id, the transitions Machine checks in array order, and
 * Progress and Always fields.
 */
using UnityEngine;

namespace Faces.StateMachine {
	public class State : object {
		public string 		Id;
		public float		Progress;
		public Transition[]	Transitions;
		public bool			Always;
		
		public State(string id) {
			this.Id = id;
		}
	}
}
