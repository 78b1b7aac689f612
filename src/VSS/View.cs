/*
 * Defines the contracts that views implement: Prepare, Show and Hide. Variants add completion
 * callbacks (Async), submit and cancel callbacks (Form), serialized typed data (VD), or Save and
 * Restore. Each parameterless overload forwards to a richer one with null callbacks, so a caller
 * holding a plain View reaches the subclass's full implementation. The default async methods
 * simply invoke their callback synchronously.
 */
using System;
using quarefen.VSS.services;
using UnityEngine;

namespace quarefen.VSS {

	public abstract class View : MonoBehaviour
	{
		public bool disableOnLoad;
		public abstract void Prepare();

		public abstract void Hide();

        public abstract void Show();
	}

	public abstract class AsyncView : View
	{
		public override void Prepare() { Prepare(null); }

		/// <summary>
		/// The default calls viewReady at once; the null passed by Prepare() is skipped.
		/// </summary>
		public virtual void Prepare(Action viewReady) { viewReady?.Invoke(); }

        public override void Show(){ Show(null); }

        public virtual void Show(Action viewShown){ viewShown?.Invoke(); }

		public override void Hide() { Hide(null); }

		public virtual void Hide(Action viewHidden) { viewHidden?.Invoke(); }

	}


	public abstract class FormView<F> : View
	{
		
		public abstract void Show(Action<F> onSubmit, Action onCancel);

        public override void Show() { Show(null, null); }
	}

	public abstract class AsyncFormView<F> : AsyncView
	{
		
		public abstract void Show(Action viewShown, Action<F> onSubmit, Action onCancel);

        /// <summary>
        /// Show() passes nulls to the three-callback Show that subclasses implement.
        /// </summary>
        public override void Show() { Show(null, null, null); }
    }


	public abstract class View<VD> : View
	{
		[SerializeField]
		protected VD viewData;

        /// <summary>
        /// Re-applies the serialized viewData, so the inspector value is used.
        /// </summary>
        public override void Prepare() { Prepare(viewData); }

        public virtual void Prepare(VD data){ viewData = data; }
    }

	public abstract class AsyncView<VD> : AsyncView
	{
		[SerializeField]
		protected VD viewData;

		public override void Prepare(Action viewReady){ Prepare(viewData, viewReady); }

        public virtual void Prepare(VD data, Action viewReady) { viewData = data; viewReady?.Invoke(); }
    }

	public abstract class AsyncFormView<VD, F> : AsyncView<VD>
	{
		
		public abstract void Show(Action viewShown, Action<F> onSubmit, Action onCancel);

        /// <summary>
        /// Chain: View.Show() calls AsyncView.Show(null), which lands here and calls Show(null,
        /// null, null), so both Show overloads end in the subclass's implementation.
        /// </summary>
        public override void Show(Action viewShown) { Show(viewShown, null, null); }
    }

	public abstract class FormView<VD, F> : View<VD>
	{
		
		public abstract void Show(Action<F> onSubmit, Action onCancel);

        public override void Show() { Show(null, null); }
	}


	public abstract class RestorableView<VD> : View<VD>
	{
		public abstract void Save(Action<VD> saveCallback);

		public abstract void Restore(VD data, Action onRestored);
	}

	public abstract class AsyncRestorableView<VD> : AsyncView<VD>
	{
		public abstract void Save(Action<VD> saveCallback);

		public abstract void Restore(VD data, Action onRestored);
	}

	public abstract class RestorableFormView<VD, F> : FormView<VD, F>
	{
		public abstract void Save(Action<VD> saveCallback);

		public abstract void Restore(VD data, Action onRestored);
	}

	public abstract class AsyncRestorableFormView<VD,F> : AsyncFormView<VD,F>
	{
		public abstract void Save(Action<VD> saveCallback);

		public abstract void Restore(VD data, Action onRestored);
	}
}
