/*
 * Forwards every counter change it receives to each subscribed ICounterListener, in subscription
 * order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace AdventureCore {

    public class CounterListener : AbstractCounterListener, ICounterListener {

        private List<ICounterListener> _subscribers;
        /// <summary>
        /// Created on first use, so Subscribe works before any other setup has run; subscribing the
        /// same listener twice makes it get each change twice.
        /// </summary>
        private List<ICounterListener> subscribers {
            get {
                if (_subscribers == null) {
                    _subscribers = new List<ICounterListener>();
                }
                return _subscribers;
            }
        }

        public void Subscribe(ICounterListener subscriber) {
            subscribers.Add(subscriber);
        }

        public override void CounterChanged(CounterData counter, int newValue) {
            foreach (ICounterListener subscriber in subscribers) {
                subscriber.CounterChanged(counter, newValue);
            }
        }
    }
}
