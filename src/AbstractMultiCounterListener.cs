/*
 * Works like the single-counter listener but for the set a subclass returns from Counters. For
 * each counter, the current value is delivered through CounterChanged and the listener is
 * registered with the scene's SceneManager. _countersRegistered stops Start and OnEnable from
 * registering twice. Disabling always unregisters each counter and clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AdventureCore
{
    public abstract class AbstractMultiCounterListener : MonoBehaviour, ICounterListener
    {
        private bool _countersRegistered = false;

        /// <summary>
        /// Read on every register and unregister pass, so it should return the same counters both
        /// times or some registrations are left behind.
        /// </summary>
        public abstract ICollection<CounterData> Counters { get; }

        public abstract void CounterChanged( CounterData counter, int newValue );


        protected virtual void Start()
        {
            if( _countersRegistered )
            {
                return;
            }

            RegisterCounters();
        }

        protected virtual void OnEnable()
        {
            var gm = SceneManager.instance;

            if (!gm) return;
            if (gm.GameManager == null) return;
            if( _countersRegistered )
            {
                return;
            }

            RegisterCounters();

        }

        protected virtual void OnDisable()
        {
            UnregisterCounters();
        }

        protected virtual void RegisterCounters()
        {
            SceneManager gm = SceneManager.instance;
            if( gm != null )
            {
                foreach( CounterData counter in Counters )
                {
                    CounterChanged( counter, gm.GetCounterValue( counter ) );
                    gm.RegisterCounterListener( counter, this );
                }

                // Set even when Counters is empty; it stays false when no SceneManager exists, so
                // a later Start or OnEnable tries again.
                _countersRegistered = true;
            }
        }
            
        protected virtual void UnregisterCounters()
        {
            _countersRegistered = false;

            SceneManager gm = SceneManager.instance;
            if( gm == null)
            {
                return;
            }

            foreach( CounterData counter in Counters )
            {
                gm.UnregisterCounterListener( counter, this );
            }
        }
    }
}
