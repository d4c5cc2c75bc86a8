/*
 * Base for a component that tracks one counter. It registers itself with the scene's SceneManager,
 * receives the counter's current value at once, then gets each change through CounterChanged, and
 * unregisters when disabled. _isRegistered stops Start and OnEnable from registering twice, since
 * either may run first.
 */
using UnityEngine;
using AdvancedInspector;

namespace AdventureCore
{
    public abstract class AbstractCounterListener : UnityEngine.MonoBehaviour, ICounterListener
    {
        [SerializeField, DontAllowSceneObject]
        private CounterData _counter;

        private bool _isRegistered;
        
        public CounterData Counter 
        {
            get { return _counter; }
        }

        protected bool isRegistered 
        { 
            get { return _isRegistered; } 
        }

        public abstract void CounterChanged( CounterData counter, int newValue );
                
    
        protected virtual void Start( )
        {	
            if( !_isRegistered)
            {
                Register();
            }
        }

        protected virtual void OnEnable()
        {
            // Registration here waits until both the SceneManager and its GameManager exist; if
            // they are missing, Start registers later.
            if( AdventureCore.SceneManager.instance != null && AdventureCore.SceneManager.instance.GameManager != null)
            {
                if( !_isRegistered)
                {
                    Register();
                }
            }
        }

        protected virtual void OnDisable()
        {
            if( !_isRegistered)
            {
                return;
            }

            // Cleared before the unregister call so a later OnEnable registers again, even when no
            // SceneManager is left to unregister from.
            _isRegistered = false;

            if ( AdventureCore.SceneManager.instance != null )
            {	
                AdventureCore.SceneManager.instance.UnregisterCounterListener( _counter, this );
            }
        }

        protected virtual void Register()
        {
            if( _counter == null )
            {
                return;
            }

           var gm = AdventureCore.SceneManager.instance;

            // The current value is pushed before registering, so a subclass starts in sync without
            // waiting for the first change.
            CounterChanged( _counter, gm.GetCounterValue( _counter ) );
            gm.RegisterCounterListener( _counter, this );

            _isRegistered = true;

        }
    }
}
