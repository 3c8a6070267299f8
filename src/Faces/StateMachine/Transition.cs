/*
 * Pairs a parameterless bool condition with the state that Machine switches to when that condition
 * returns true.
 */
using UnityEngine;

namespace Faces.StateMachine {
	public class Transition : object {
		public delegate bool ConditionDelegate();
		
		public ConditionDelegate Condition;
		public State Next;
		
		public Transition(State next, ConditionDelegate  condition) : base() {
			this.Condition  = condition;
			this.Next 		= next;
		}
	}
}
