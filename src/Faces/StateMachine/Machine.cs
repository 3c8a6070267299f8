/*
 * Runs a state machine one step per Execute by moving Current to the Next state of the first
 * transition whose condition returns true.
 */
using UnityEngine;

namespace Faces.StateMachine {
	public class Machine : object {
		public State Current;
		
		public Machine() : base() {
			
		}
		
		public void Execute() {
			foreach(Transition transition in this.Current.Transitions) {
				if(transition.Condition()) {
					this.Current = transition.Next;
					return;
				}
			}
			return;
		}
	}
}
