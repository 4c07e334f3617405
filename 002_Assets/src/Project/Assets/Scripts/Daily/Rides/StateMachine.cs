/*
 * Event-driven state machine whose states are components switched on and off. A transition table
 * maps an event id and a source state to a target state. SendEvent queues the target, and Update
 * swaps the active state on the next frame. Start disables every state in the table and links each
 * one to this machine.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rides
{
	public class StateMachineBehaviour : StateBaseBehaviour
	{
	    protected StateBaseBehaviour active_state_;
        protected StateBaseBehaviour next_state_;

		/// <summary>
		/// Maps an event id to a table of from state to target state. It is built in Awake, so
		/// AddTransition must not run before Awake.
		/// </summary>
		protected Dictionary<int, Dictionary<StateBaseBehaviour, StateBaseBehaviour>> dictionary_transition_;

        public void SendEvent(int event_id)
        {
            if (dictionary_transition_.ContainsKey(event_id))
            {
				Dictionary<StateBaseBehaviour, StateBaseBehaviour> dic = dictionary_transition_[event_id];

				if (dic.ContainsKey(active_state_))
                {
                    // The target is only queued here, so if several events arrive in one frame the
                    // last matching one wins. Events with no entry for the active state are
                    // ignored.
                    next_state_ = dic[active_state_];
                }
            }
		}

        protected virtual void SetInitializeState(StateBaseBehaviour state)
        {
            this.next_state_ = state;
        }

        protected virtual void AddTransition(int event_id, StateBaseBehaviour from, StateBaseBehaviour to)
        {
			Dictionary<StateBaseBehaviour, StateBaseBehaviour> dic = null;

			if (dictionary_transition_.ContainsKey(event_id))
            {
				dic = dictionary_transition_[event_id];
			}
            else
            {
				dic = new Dictionary<StateBaseBehaviour, StateBaseBehaviour>();

				dictionary_transition_.Add(event_id, dic);
			}

			// Dictionary.Add throws if the same from state already has a target for this event.
			dic.Add(from, to);
		}

        void SetParentMachine()
        {
            foreach (var pair in dictionary_transition_)
            {
                foreach (var tr in pair.Value)
                {
                    tr.Key.Fsm = this;
                    tr.Value.Fsm = this;
                }
            }
        }

        protected void DiableAllState()
        {
            foreach (var pair in dictionary_transition_)
            {
                foreach (var tr in pair.Value)
                {
                    tr.Key.enabled = false;
                    tr.Value.enabled = false;
                }
            }
        }

        /// <summary>
        /// Overrides that add transitions should add them before calling this base version, since
        /// only states already in the table get disabled and linked.
        /// </summary>
        protected virtual void CreateTransitionTable()
        {
            DiableAllState();
            SetParentMachine();
        }

		void Awake()
        {
            dictionary_transition_ = new Dictionary<int, Dictionary<StateBaseBehaviour, StateBaseBehaviour>>();
		}

        // Use this for initialization
        void Start()
        {
            CreateTransitionTable();
        }

        // Update is called once per frame
        void Update()
        {
            if (next_state_ != null)
            {
                if (active_state_ != null)
                {
                    active_state_.enabled = false;
                }

                next_state_.enabled = true;
                active_state_ = next_state_;
                next_state_ = null;
            }
        }		
	}
}
