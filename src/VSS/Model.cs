/*
 * Base model that raises OnDestroy when Destroy is called and tests as true when non-null.
 */
using System;

namespace quarefen.VSS {
    [Serializable]
    public abstract class Model
    {
        public event Action OnDestroy;
        public void Destroy()
        {
            OnDestroy?.Invoke();
        }

        public static implicit operator bool(Model model)
        {
            return !(model == null);
        }
    }
}
