// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System;
using System.Reflection;

namespace Microsoft.Practices.Composite
{
    /// <summary>
    /// Holds a delegate either strongly or weakly. Weakly means only the delegate's target object is
    /// referenced through a WeakReference, so a subscription does not keep its subscriber alive; once the
    /// target is collected, <see cref="Resolve"/> returns null. Static methods and multicast delegates are
    /// always held strongly. Caveat of the weak form: a lambda's closure object is referenced by nothing
    /// but the delegate, so it can be collected at once; weak holding suits methods of live objects.
    /// </summary>
    public sealed class DelegateReference
    {
        private readonly Delegate _strong;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null) throw new ArgumentNullException(nameof(@delegate));
            if (keepReferenceAlive || @delegate.Target == null || @delegate.GetInvocationList().Length > 1)
            {
                _strong = @delegate;
            }
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        /// <summary>False once a weakly held target has been collected.</summary>
        public bool IsAlive => _strong != null || _target.IsAlive;

        /// <summary>The delegate, or null when its weakly held target has been collected.</summary>
        public Delegate Resolve()
        {
            if (_strong != null) return _strong;
            object target = _target.Target;
            return target == null ? null : _method.CreateDelegate(_delegateType, target);
        }

        /// <summary>True when this reference stands for the same method on the same target as <paramref name="other"/>.</summary>
        public bool Refers(Delegate other)
        {
            if (other == null) return false;
            if (_strong != null) return _strong.Equals(other);
            object target = _target.Target;
            return target != null && ReferenceEquals(target, other.Target) && _method.Equals(other.Method);
        }
    }
}
