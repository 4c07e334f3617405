/*
 * Base for states, holding a reference to their owning state machine.
 */
using UnityEngine;

namespace Rides
{
	public class StateBaseBehaviour : MonoBehaviour
	{
		protected StateMachineBehaviour fsm_;

        public StateMachineBehaviour Fsm { set { fsm_ = value; } }
	}
}
