/*
 * Drives a Unity component from a state enum by reflection. Each handler is an instance method
 * named after a state and a Unity message, such as Running_Update. When a subclass sets
 * CurrentState, SetState records the old and new values, and OnChangeState runs the old state's
 * exit handlers. It then rebinds every per-state delegate field and runs the transition and enter
 * handlers. Each Unity message method calls the AnyState handler and then the bound per-state
 * handler. Default_ handlers are used when the current state has no method of its own, and
 * OnEnable must run before a state change for those fallbacks to be loaded.
 */
using UnityEngine;
using System;
using System.Collections;

namespace quarefen.statemachine
{
    /// <summary>
    /// The State constraint admits only value types implementing IConvertible, and every lookup
    /// uses State.ToString() as a method-name prefix, so the names of enum values are what link
    /// states to methods.
    /// </summary>
    public class StateMachine<State> : MonoBehaviour where State : struct, System.IConvertible
    {
        /// <summary>
        /// Prefix for fallback handlers: Default_Update is used for any state that has no Update
        /// method of its own. The field is a mutable static, so changing it affects every machine
        /// the next time it is enabled.
        /// </summary>
        public static string DEFAULT_STATE = "Default";
        /// <summary>
        /// Prefix for handlers that run in every state. They are bound once in OnEnable and are
        /// never rebound on state changes.
        /// </summary>
        public static string ANY_STATE = "AnyState";

        #region InvokeDelegates
        /// <summary>
        /// Each Unity message has three fields: the per-state handler, which OnChangeState rebinds,
        /// the Default_ fallback and the AnyState_ handler. They start as no-op methods so the
        /// message methods can call them without null checks. Before the first state change, the
        /// per-state field is still a no-op, so Default_ handlers do not run yet.
        /// </summary>
        Action FixedUpdateDelegate = DoNothing;
        Action DefaultFixedUpdateDelegate = DoNothing;
        Action AnyFixedUpdateDelegate = DoNothing;

        Action<Collider> OnTriggerEnterDelegate = DoNothingCollider;
        Action<Collider> DefaultOnTriggerEnterDelegate = DoNothingCollider;
        Action<Collider> AnyOnTriggerEnterDelegate = DoNothingCollider;

        Action<Collider> OnTriggerStayDelegate = DoNothingCollider;
        Action<Collider> DefaultOnTriggerStayDelegate = DoNothingCollider;
        Action<Collider> AnyOnTriggerStayDelegate = DoNothingCollider;

        Action<Collider> OnTriggerExitDelegate = DoNothingCollider;
        Action<Collider> DefaultOnTriggerExitDelegate = DoNothingCollider;
        Action<Collider> AnyOnTriggerExitDelegate = DoNothingCollider;

        Action<Collision> OnCollisionEnterDelegate = DoNothingCollision;
        Action<Collision> DefaultOnCollisionEnterDelegate = DoNothingCollision;
        Action<Collision> AnyOnCollisionEnterDelegate = DoNothingCollision;

        Action<Collision> OnCollisionStayDelegate = DoNothingCollision;
        Action<Collision> DefaultOnCollisionStayDelegate = DoNothingCollision;
        Action<Collision> AnyOnCollisionStayDelegate = DoNothingCollision;

        Action<Collision> OnCollisionExitDelegate = DoNothingCollision;
        Action<Collision> DefaultOnCollisionExitDelegate = DoNothingCollision;
        Action<Collision> AnyOnCollisionExitDelegate = DoNothingCollision;

        Action OnMouseEnterDelegate = DoNothing;
        Action DefaultOnMouseEnterDelegate = DoNothing;
        Action AnyOnMouseEnterDelegate = DoNothing;

        Action OnMouseStayDelegate = DoNothing;
        Action DefaultOnMouseStayDelegate = DoNothing;
        Action AnyOnMouseStayDelegate = DoNothing;

        Action OnMouseExitDelegate = DoNothing;
        Action DefaultOnMouseExitDelegate = DoNothing;
        Action AnyOnMouseExitDelegate = DoNothing;

        /// <summary>
        /// Enter and exit handlers start as null, because a state may supply them either as a void
        /// method or as a coroutine. Callers check the field for null before they invoke it.
        /// </summary>
        Action EnterStateDelegate;
        Action DefaultEnterStateDelegate;
        Action AnyEnterStateDelegate;

        Action ExitStateDelegate;
        Action DefaultExitStateDelegate;
        Action AnyExitStateDelegate;

        /// <summary>
        /// Coroutine forms of EnterState and ExitState: methods with the same names that return
        /// IEnumerator. For a given method, only one of each Action/Func pair ever binds.
        /// </summary>
        Func<IEnumerator> EnterStateCoroutine;
        Func<IEnumerator> DefaultEnterStateCoroutine;
        Func<IEnumerator> AnyEnterStateCoroutine;

        Func<IEnumerator> ExitStateCoroutine;
        Func<IEnumerator> DefaultExitStateCoroutine;
        Func<IEnumerator> AnyExitStateCoroutine;

        Action UpdateDelegate = DoNothing;
        Action DefaultUpdateDelegate = DoNothing;
        Action AnyUpdateDelegate = DoNothing;

        Action LateUpdateDelegate = DoNothing;
        Action DefaultLateUpdateDelegate = DoNothing;
        Action AnyLateUpdateDelegate = DoNothing;

        Action OnWillRenderObjectDelegate = DoNothing;
        Action DefaultOnWillRenderObjectDelegate = DoNothing;
        Action AnyOnWillRenderObjectDelegate = DoNothing;

        Action OnPreCullDelegate = DoNothing;
        Action DefaultOnPreCullDelegate = DoNothing;
        Action AnyOnPreCullDelegate = DoNothing;

        Action OnBecameVisibleDelegate = DoNothing;
        Action DefaultOnBecameVisibleDelegate = DoNothing;
        Action AnyOnBecameVisibleDelegate = DoNothing;

        Action OnPreRenderDelegate = DoNothing;
        Action DefaultOnPreRenderDelegate = DoNothing;
        Action AnyOnPreRenderDelegate = DoNothing;

        Action OnRenderObjectDelegate = DoNothing;
        Action DefaultOnRenderObjectDelegate = DoNothing;
        Action AnyOnRenderObjectDelegate = DoNothing;

        Action OnPostRenderDelegate = DoNothing;
        Action DefaultOnPostRenderDelegate = DoNothing;
        Action AnyOnPostRenderDelegate = DoNothing;

        Action<RenderTexture, RenderTexture> OnRenderImageDelegate = DoNothingRenderImage;
        Action<RenderTexture, RenderTexture> DefaultOnRenderImageDelegate = DoNothingRenderImage;
        Action<RenderTexture, RenderTexture> AnyOnRenderImageDelegate = DoNothingRenderImage;

        Action OnDrawGizmosDelegate = DoNothing;
        Action DefaultOnDrawGizmosDelegate = DoNothing;
        Action AnyOnDrawGizmosDelegate = DoNothing;

        /// <summary>
        /// Handler for the move from the previous state to the current one, looked up as
        /// Prev_Current_Transition. It is reassigned only when there is a previous state.
        /// </summary>
        Action TransitionDelegate;
        Func<IEnumerator> TransitionCoroutine;
        #endregion

        #region Helper Methods
        /// <summary>
        /// No-op targets used as initial values and as the last fallback in GetDelegate, so that
        /// every message delegate can be called without checking for null.
        /// </summary>
        public static void DoNothing(){

        }

    public static void DoNothingCollider(Collider c){

        }

    public static void DoNothingCollision(Collision c){

        }

    public static void DoNothingRenderImage(RenderTexture src, RenderTexture dest){

        }

    public static IEnumerator DoNothingCoroutine(){
		yield break;
	}
        #endregion
        #region Awake
        /// <summary>
        /// This runs on every enable, not just the first, so Default_ and AnyState_ bindings are
        /// looked up again each time. Per-state bindings are left untouched until the next state
        /// change.
        /// </summary>
        public void OnEnable()
        {
            ConfigureDefaultState();
            ConfigureAnyState();
			OnEnabled();
        }

		/// <summary>
		/// Hook for subclasses. It runs after the Default and AnyState delegates are configured, so
		/// a state set here falls back to Default_ handlers.
		/// </summary>
		protected virtual void OnEnabled()
		{
            
		}
        #endregion

        #region State Config

        /// <summary>
        /// Nullable, so a machine can have no state before its first assignment. While
        /// previousState is null, no transition lookup and no OnStateChange event happen.
        /// </summary>
        private Nullable<State> currentState;
        private Nullable<State> previousState;
        public Nullable<State> PreviousState
        {
            get
            {
                return previousState;
            }
        }

        /// <summary>
        /// Raised with (old, new) only when both values are non-null, so the very first assignment
        /// from no state does not raise it.
        /// </summary>
        public event Action<State, State> OnStateChange;
        public Nullable<State> CurrentState
        {
            get
            {
                return currentState;
            }
            // Only subclasses can change state. Assigning the property goes through the virtual
            // SetState, so an override can intercept every change.
            protected set
            {
                SetState(value);
            }
        }

        protected virtual void SetState(Nullable<State> s)
        {
            // Setting the current value again returns here, so exit, transition and enter handlers
            // do not run twice for the same state.
            if (s.Equals(currentState))
            {
                return;
            }

            // Passes a message with both state names in upper case to Kilogger.Info.
            Kilogger.Info("STATE MACHINE " + GetType().Name + " :: CHANGED STATE FROM " + currentState.ToString().ToUpper() + " TO " + s.ToString().ToUpper());

            // previousState must be updated before OnChangeState, which builds the Prev_Current
            // transition name from it.
            previousState = currentState;
            currentState = s;

            if (OnStateChange != null && previousState != null && currentState != null)
            {
                OnStateChange((State)previousState, (State)currentState);
            }
            // Runs even when the event was skipped, so delegates are rebound on every real change,
            // including a change to or from no state.
            OnChangeState();
        }

        public Nullable<State> GetState()
        {
            return currentState;
        }
        #endregion

        #region OnChangeState / Configuration

        /// <summary>
        /// Binds the Default_ fallbacks. If no Default_ method exists, the field gets a no-op, or
        /// null for enter and exit. OnChangeState reads these fields, so this must run before the
        /// first state change.
        /// </summary>
        private void ConfigureDefaultState()
        {
            DefaultFixedUpdateDelegate = GetDelegate(DEFAULT_STATE, "FixedUpdate", DoNothing);
            DefaultOnTriggerEnterDelegate = GetDelegate(DEFAULT_STATE, "OnTriggerEnter", DoNothingCollider);
            DefaultOnTriggerStayDelegate = GetDelegate(DEFAULT_STATE, "OnTriggerStay", DoNothingCollider);
            DefaultOnTriggerExitDelegate = GetDelegate(DEFAULT_STATE, "OnTriggerExit", DoNothingCollider);
            DefaultOnCollisionEnterDelegate = GetDelegate(DEFAULT_STATE, "OnCollisionEnter", DoNothingCollision);
            DefaultOnCollisionStayDelegate = GetDelegate(DEFAULT_STATE, "OnCollisionStay", DoNothingCollision);
            DefaultOnCollisionExitDelegate = GetDelegate(DEFAULT_STATE, "OnCollisionExit", DoNothingCollision);
            DefaultOnMouseEnterDelegate = GetDelegate(DEFAULT_STATE, "OnMouseEnter", DoNothing);
            DefaultOnMouseStayDelegate = GetDelegate(DEFAULT_STATE, "OnMouseStay", DoNothing);
            DefaultOnMouseExitDelegate = GetDelegate(DEFAULT_STATE, "OnMouseExit", DoNothing);
            // EnterState and ExitState are each looked up twice, once as a void method and once as
            // a coroutine. Because a signature mismatch yields null, only the matching form is
            // set.
            DefaultEnterStateDelegate = GetDelegate<Action>(DEFAULT_STATE, "EnterState");
            DefaultExitStateDelegate = GetDelegate<Action>(DEFAULT_STATE, "ExitState");
            DefaultEnterStateCoroutine = GetDelegate<Func<IEnumerator>>(DEFAULT_STATE, "EnterState");
            DefaultExitStateCoroutine = GetDelegate<Func<IEnumerator>>(DEFAULT_STATE, "ExitState");
            DefaultUpdateDelegate = GetDelegate(DEFAULT_STATE, "Update", DoNothing);
            DefaultLateUpdateDelegate = GetDelegate(DEFAULT_STATE, "LateUpdate", DoNothing);
            DefaultOnWillRenderObjectDelegate = GetDelegate(DEFAULT_STATE, "OnWillRenderObject", DoNothing);
            DefaultOnPreCullDelegate = GetDelegate(DEFAULT_STATE, "OnPreCull", DoNothing);
            DefaultOnBecameVisibleDelegate = GetDelegate(DEFAULT_STATE, "OnBecameVisible", DoNothing);
            DefaultOnPreRenderDelegate = GetDelegate(DEFAULT_STATE, "OnPreRender", DoNothing);
            DefaultOnRenderObjectDelegate = GetDelegate(DEFAULT_STATE, "OnRenderObject", DoNothing);
            DefaultOnPostRenderDelegate = GetDelegate(DEFAULT_STATE, "OnPostRender", DoNothing);
            DefaultOnRenderImageDelegate = GetDelegate(DEFAULT_STATE, "OnRenderImage", DoNothingRenderImage);
            DefaultOnDrawGizmosDelegate = GetDelegate(DEFAULT_STATE, "OnDrawGizmos", DoNothing);
        }

        /// <summary>
        /// Binds the AnyState_ handlers using the same scheme as the defaults. These are called
        /// before the per-state handler in every message method.
        /// </summary>
        private void ConfigureAnyState()
        {
            AnyFixedUpdateDelegate = GetDelegate(ANY_STATE, "FixedUpdate", DoNothing);
            AnyOnTriggerEnterDelegate = GetDelegate(ANY_STATE, "OnTriggerEnter", DoNothingCollider);
            AnyOnTriggerStayDelegate = GetDelegate(ANY_STATE, "OnTriggerStay", DoNothingCollider);
            AnyOnTriggerExitDelegate = GetDelegate(ANY_STATE, "OnTriggerExit", DoNothingCollider);
            AnyOnCollisionEnterDelegate = GetDelegate(ANY_STATE, "OnCollisionEnter", DoNothingCollision);
            AnyOnCollisionStayDelegate = GetDelegate(ANY_STATE, "OnCollisionStay", DoNothingCollision);
            AnyOnCollisionExitDelegate = GetDelegate(ANY_STATE, "OnCollisionExit", DoNothingCollision);
            AnyOnMouseEnterDelegate = GetDelegate(ANY_STATE, "OnMouseEnter", DoNothing);
            AnyOnMouseStayDelegate = GetDelegate(ANY_STATE, "OnMouseStay", DoNothing);
            AnyOnMouseExitDelegate = GetDelegate(ANY_STATE, "OnMouseExit", DoNothing);
            AnyEnterStateDelegate = GetDelegate<Action>(ANY_STATE, "EnterState");
            AnyExitStateDelegate = GetDelegate<Action>(ANY_STATE, "ExitState");
            AnyEnterStateCoroutine = GetDelegate<Func<IEnumerator>>(ANY_STATE, "EnterState");
            AnyExitStateCoroutine = GetDelegate<Func<IEnumerator>>(ANY_STATE, "ExitState");
            AnyUpdateDelegate = GetDelegate(ANY_STATE, "Update", DoNothing);
            AnyLateUpdateDelegate = GetDelegate(ANY_STATE, "LateUpdate", DoNothing);
            AnyOnWillRenderObjectDelegate = GetDelegate(ANY_STATE, "OnWillRenderObject", DoNothing);
            AnyOnPreCullDelegate = GetDelegate(ANY_STATE, "OnPreCull", DoNothing);
            AnyOnBecameVisibleDelegate = GetDelegate(ANY_STATE, "OnBecameVisible", DoNothing);
            AnyOnPreRenderDelegate = GetDelegate(ANY_STATE, "OnPreRender", DoNothing);
            AnyOnRenderObjectDelegate = GetDelegate(ANY_STATE, "OnRenderObject", DoNothing);
            AnyOnPostRenderDelegate = GetDelegate(ANY_STATE, "OnPostRender", DoNothing);
            AnyOnRenderImageDelegate = GetDelegate(ANY_STATE, "OnRenderImage", DoNothingRenderImage);
            AnyOnDrawGizmosDelegate = GetDelegate(ANY_STATE, "OnDrawGizmos", DoNothing);
        }

        /// <summary>
        /// Order: exit the old state, rebind every per-state delegate to the new state, then run
        /// transition and enter handlers. Exit must come first because the enter and exit fields
        /// still hold the old state's handlers until they are rebound.
        /// </summary>
        private void OnChangeState()
        {
            // The old state's exit handlers. On the first change, these fields are still null, so
            // only AnyState_ExitState runs. An exit coroutine is started, not awaited, so after
            // its first yield it keeps running alongside the new state.
            if (ExitStateCoroutine != null)
            {
                StartCoroutine(ExitStateCoroutine());
            }

            if (ExitStateDelegate != null)
            {
                ExitStateDelegate();
            }

            if (AnyExitStateCoroutine != null)
            {
                StartCoroutine(AnyExitStateCoroutine());
            }

            if (AnyExitStateDelegate != null)
            {
                AnyExitStateDelegate();
            }

            // Each message falls back to the Default_ delegate resolved in OnEnable. For example,
            // with state Running and no Running_FixedUpdate method, Default_FixedUpdate is used,
            // or a no-op if that is absent too.
            FixedUpdateDelegate = GetDelegate(currentState.ToString(), "FixedUpdate", DefaultFixedUpdateDelegate);
            OnTriggerEnterDelegate = GetDelegate(currentState.ToString(), "OnTriggerEnter", DefaultOnTriggerEnterDelegate);
            OnTriggerStayDelegate = GetDelegate(currentState.ToString(), "OnTriggerStay", DefaultOnTriggerStayDelegate);
            OnTriggerExitDelegate = GetDelegate(currentState.ToString(), "OnTriggerExit", DefaultOnTriggerExitDelegate);
            OnCollisionEnterDelegate = GetDelegate(currentState.ToString(), "OnCollisionEnter", DefaultOnCollisionEnterDelegate);
            OnCollisionStayDelegate = GetDelegate(currentState.ToString(), "OnCollisionStay", DefaultOnCollisionStayDelegate);
            OnCollisionExitDelegate = GetDelegate(currentState.ToString(), "OnCollisionExit", DefaultOnCollisionExitDelegate);
            OnMouseEnterDelegate = GetDelegate(currentState.ToString(), "OnMouseEnter", DefaultOnMouseEnterDelegate);
            OnMouseStayDelegate = GetDelegate(currentState.ToString(), "OnMouseStay", DefaultOnMouseStayDelegate);
            OnMouseExitDelegate = GetDelegate(currentState.ToString(), "OnMouseExit", DefaultOnMouseExitDelegate);
            // No default is passed here, so an absent or mismatched method gives null. That lets
            // the check below tell whether the state defines an enter or exit handler in either
            // form.
            EnterStateDelegate = GetDelegate<Action>(currentState.ToString(), "EnterState");
            ExitStateDelegate = GetDelegate<Action>(currentState.ToString(), "ExitState");
            EnterStateCoroutine = GetDelegate<Func<IEnumerator>>(currentState.ToString(), "EnterState");
            ExitStateCoroutine = GetDelegate<Func<IEnumerator>>(currentState.ToString(), "ExitState");

            // With a previous state of Idle and a current state of Running, the first lookup tries
            // Idle_Running_Transition, and the second tries Default_Running_Transition.
            if (previousState != null)
            {
                TransitionDelegate = GetDelegate<Action>(previousState.ToString() + "_" + currentState.ToString(), "Transition");
                TransitionCoroutine = GetDelegate<Func<IEnumerator>>(previousState.ToString() + "_" + currentState.ToString(), "Transition");

                Action transitionMethod = GetDelegate<Action>(DEFAULT_STATE + "_" + currentState.ToString(), "Transition");
                Func<IEnumerator> transitionCoroutine = GetDelegate<Func<IEnumerator>>(DEFAULT_STATE + "_" + currentState.ToString(), "Transition");

                // The Default_Current transition is used only when the state pair has neither a
                // void nor a coroutine transition, so a pair-specific handler of either form
                // replaces both default forms.
                if (TransitionDelegate == null && TransitionCoroutine == null)
                {
                    TransitionCoroutine = transitionCoroutine;
                    TransitionDelegate = transitionMethod;
                }

            }

            // The Default_ enter handler is used only when the state has no enter handler in
            // either form. The Default_ exit handler follows the same rule below.
            if (EnterStateDelegate == null && EnterStateCoroutine == null)
            {
                EnterStateCoroutine = DefaultEnterStateCoroutine;
                EnterStateDelegate = DefaultEnterStateDelegate;
            }

            if (ExitStateCoroutine == null && ExitStateDelegate == null)
            {
                ExitStateDelegate = DefaultExitStateDelegate;
                ExitStateCoroutine = DefaultExitStateCoroutine;
            }


            // Frame and render messages are rebound in the same way as the physics and mouse ones
            // above, with the Default_ delegate as the fallback.
            UpdateDelegate = GetDelegate(currentState.ToString(), "Update", DefaultUpdateDelegate);
            LateUpdateDelegate = GetDelegate(currentState.ToString(), "LateUpdate", DefaultLateUpdateDelegate);
            OnWillRenderObjectDelegate = GetDelegate(currentState.ToString(), "OnWillRenderObject", DefaultOnWillRenderObjectDelegate);
            OnPreCullDelegate = GetDelegate(currentState.ToString(), "OnPreCull", DefaultOnPreCullDelegate);
            OnBecameVisibleDelegate = GetDelegate(currentState.ToString(), "OnBecameVisible", DefaultOnBecameVisibleDelegate);
            OnPreRenderDelegate = GetDelegate(currentState.ToString(), "OnPreRender", DefaultOnPreRenderDelegate);
            OnRenderObjectDelegate = GetDelegate(currentState.ToString(), "OnRenderObject", DefaultOnRenderObjectDelegate);
            OnPostRenderDelegate = GetDelegate(currentState.ToString(), "OnPostRender", DefaultOnPostRenderDelegate);
            OnRenderImageDelegate = GetDelegate(currentState.ToString(), "OnRenderImage", DefaultOnRenderImageDelegate);
            OnDrawGizmosDelegate = GetDelegate(currentState.ToString(), "OnDrawGizmos", DefaultOnDrawGizmosDelegate);

            // The transition runs before the new state's own enter handlers. Its coroutine, like
            // the enter coroutine, is started, not awaited.
            if (TransitionDelegate != null)
            {
                TransitionDelegate();
            }

            if (TransitionCoroutine != null)
            {
                StartCoroutine(TransitionCoroutine());
            }

            if (EnterStateDelegate != null)
            {
                EnterStateDelegate();
            }

            if (EnterStateCoroutine != null)
            {
                StartCoroutine(EnterStateCoroutine());
            }

            // AnyState_EnterState runs last, after the per-state enter handlers, whereas AnyState
            // exit runs after the per-state exit handlers.
            if (AnyEnterStateDelegate != null)
            {
                AnyEnterStateDelegate();
            }

            if (AnyEnterStateCoroutine != null)
            {
                StartCoroutine(AnyEnterStateCoroutine());
            }
        }

        /// <summary>
        /// Builds the name prefix_suffix and binds it to this instance as a delegate of type T. It
        /// returns defaultMethod when no such method exists or when its signature does not fit T.
        /// Example: with prefix Running and suffix Update, it looks for Running_Update.
        /// </summary>
        private T GetDelegate<T>(string methodPrefix, string methodSuffix, T defaultMethod = null) where T : class
        {
            string methodName = methodPrefix + "_" + methodSuffix;
            // Searches the runtime type for public and non-public instance methods, so a subclass
            // can declare its handlers private.
            System.Reflection.MethodInfo mInfo = this.GetType().GetMethod(methodName,
                                             System.Reflection.BindingFlags.NonPublic
                                           | System.Reflection.BindingFlags.Public
                                           | System.Reflection.BindingFlags.Instance);

            if (mInfo != null)
            {
                try
                {
                    // Throws when the method's parameters or return type do not match T. Catching
                    // that here lets a void EnterState fail the Func<IEnumerator> lookup and
                    // return the default, which is how the void and coroutine forms are told
                    // apart.
                    return Delegate.CreateDelegate(typeof(T), this, mInfo) as T;
                }
                catch (Exception)
                {

                }
            }

            // Reached both when no method was found and when binding failed. For enter, exit and
            // transition lookups, this returns null.
            return defaultMethod;
        }
        #endregion

        #region Unity Functions

        /// <summary>
        /// Every message method below follows the same order: the AnyState_ handler first, then the
        /// handler bound for the current state, which may be a Default_ fallback or a no-op.
        /// </summary>
        void FixedUpdate()
        {
            AnyFixedUpdateDelegate();
            FixedUpdateDelegate();
        }

        void OnTriggerEnter(Collider other)
        {
            AnyOnTriggerEnterDelegate(other);
            OnTriggerEnterDelegate(other);
        }

        void OnTriggerStay(Collider other)
        {
            AnyOnTriggerStayDelegate(other);
            OnTriggerStayDelegate(other);
        }

        void OnTriggerExit(Collider other)
        {
            AnyOnTriggerExitDelegate(other);
            OnTriggerExitDelegate(other);
        }

        void OnCollisionEnter(Collision other)
        {
            AnyOnCollisionEnterDelegate(other);
            OnCollisionEnterDelegate(other);
        }

        void OnCollisionStay(Collision other)
        {
            AnyOnCollisionStayDelegate(other);
            OnCollisionStayDelegate(other);
        }

        void OnCollisionExit(Collision other)
        {
            AnyOnCollisionExitDelegate(other);
            OnCollisionExitDelegate(other);
        }

        void OnMouseEnter()
        {
            AnyOnMouseEnterDelegate();
            OnMouseEnterDelegate();
        }

        void OnMouseStay()
        {
            AnyOnMouseStayDelegate();
            OnMouseStayDelegate();
        }

        void OnMouseExit()
        {
            AnyOnMouseExitDelegate();
            OnMouseExitDelegate();
        }

        void Update()
        {
            AnyUpdateDelegate();
            UpdateDelegate();
        }

        void LateUpdate()
        {
            AnyLateUpdateDelegate();
            LateUpdateDelegate();
        }

        void OnWillRenderObject()
        {
            AnyOnWillRenderObjectDelegate();
            OnWillRenderObjectDelegate();
        }

        void OnPreCull()
        {
            AnyOnPreCullDelegate();
            OnPreCullDelegate();
        }

        void OnBecameVisible()
        {
            AnyOnBecameVisibleDelegate();
            OnBecameVisibleDelegate();
        }

        void OnPreRender()
        {
            AnyOnPreRenderDelegate();
            OnPreRenderDelegate();
        }

        void OnRenderObject()
        {
            AnyOnRenderObjectDelegate();
            OnRenderObjectDelegate();
        }

        void OnPostRender()
        {
            AnyOnPostRenderDelegate();
            OnPostRenderDelegate();
        }

        /// <summary>
        /// Both handlers receive the same source and destination textures, with the AnyState_
        /// handler first.
        /// </summary>
        void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            AnyOnRenderImageDelegate(src, dest);
            OnRenderImageDelegate(src, dest);
        }

        void OnDrawGizmos()
        {
            AnyOnDrawGizmosDelegate();
            OnDrawGizmosDelegate();
        }
        #endregion
    }
}
