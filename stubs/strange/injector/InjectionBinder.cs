// Replaces StrangeIoC: the injection binder of a context. Bindings marked CrossContext live in one
// shared table seen by every context; a context's own bindings come first.
using System;
using System.Collections.Generic;
using System.Reflection;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    internal class InjectionBinder : IInjectionBinder
    {
        /// <summary>
        /// Static, so cross-context bindings are shared by every binder in the process and outlive
        /// any one context. In StrangeIoC they belong to the cross-context binder of one context
        /// tree.
        /// </summary>
        private static readonly Dictionary<(Type, object), InjectionBinding> crossContextBindings = new Dictionary<(Type, object), InjectionBinding>();
        private static readonly Dictionary<Type, InjectionPoints> pointsByType = new Dictionary<Type, InjectionPoints>();

        private readonly Dictionary<(Type, object), InjectionBinding> bindings = new Dictionary<(Type, object), InjectionBinding>();

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        internal InjectionBinding Bind(Type key)
        {
            InjectionBinding binding = new InjectionBinding(this, key);
            bindings[(key, null)] = binding;
            return binding;
        }

        public void Unbind<T>()
        {
            (Type, object) key = (typeof(T), null);
            if (!bindings.Remove(key))
            {
                crossContextBindings.Remove(key);
            }
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        internal object GetInstance(Type key, object name)
        {
            InjectionBinding binding = GetBinding(key, name);
            if (binding == null)
            {
                // Throws InvalidOperationException in this stub, where StrangeIoC throws its own
                // InjectionException when nothing is bound.
                throw new InvalidOperationException("Injection: nothing is bound to " + key.FullName + (name == null ? "" : " named " + name));
            }
            return binding.GetInstance(this);
        }

        internal InjectionBinding GetBinding(Type key, object name)
        {
            InjectionBinding binding;
            if (bindings.TryGetValue((key, name), out binding) || crossContextBindings.TryGetValue((key, name), out binding))
            {
                return binding;
            }
            return null;
        }

        internal void MoveToCrossContext(InjectionBinding binding)
        {
            (Type, object) key = (binding.key, binding.name);
            InjectionBinding current;
            if (bindings.TryGetValue(key, out current) && current == binding)
            {
                bindings.Remove(key);
            }
            crossContextBindings[key] = binding;
        }

        internal void Rename(InjectionBinding binding, object name)
        {
            InjectionBinding current;
            if (bindings.TryGetValue((binding.key, binding.name), out current) && current == binding)
            {
                bindings.Remove((binding.key, binding.name));
            }
            binding.name = name;
            bindings[(binding.key, name)] = binding;
        }

        internal static object Create(Type type)
        {
            // Only the parameterless constructor is used, private ones included. StrangeIoC can
            // also fill a constructor's parameters from its bindings; this stub never does.
            return Activator.CreateInstance(type, true);
        }

        /// <summary>Creates an instance of type, fills its [Inject] members and runs its [PostConstruct] methods.</summary>
        internal object CreateInjected(Type type, Dictionary<Type, object> extras)
        {
            object instance = Create(type);
            InjectInto(instance, extras);
            return instance;
        }

        /// <summary>
        /// Fills the [Inject] fields and properties of target (any access), then runs its [PostConstruct]
        /// methods. extras (if any) answer unnamed members of their types before the bindings do.
        /// </summary>
        internal void InjectInto(object target, Dictionary<Type, object> extras)
        {
            InjectionPoints points = GetPoints(target.GetType());
            foreach (InjectionPoint point in points.members)
            {
                object value;
                if (point.name != null || extras == null || !extras.TryGetValue(point.type, out value))
                {
                    value = GetInstance(point.type, point.name);
                }
                if (point.field != null)
                {
                    point.field.SetValue(target, value);
                }
                else
                {
                    point.setter.Invoke(target, new object[] { value });
                }
            }
            foreach (MethodInfo method in points.postConstructs)
            {
                try
                {
                    method.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        private static InjectionPoints GetPoints(Type type)
        {
            lock (pointsByType)
            {
                InjectionPoints points;
                if (pointsByType.TryGetValue(type, out points))
                {
                    return points;
                }
                points = new InjectionPoints();
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                HashSet<MethodInfo> postConstructSeen = new HashSet<MethodInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        Inject inject = field.GetCustomAttribute<Inject>(false);
                        if (inject != null)
                        {
                            points.members.Add(new InjectionPoint { type = field.FieldType, name = inject.name, field = field });
                        }
                    }
                    foreach (PropertyInfo property in t.GetProperties(flags))
                    {
                        Inject inject = property.GetCustomAttribute<Inject>(false);
                        MethodInfo setter = property.GetSetMethod(true);
                        if (inject != null && setter != null)
                        {
                            points.members.Add(new InjectionPoint { type = property.PropertyType, name = inject.name, setter = setter });
                        }
                    }
                    // [PostConstruct] methods run base class first, and in reflection order within
                    // a class, in this stub. StrangeIoC sorts them by the attribute's priority.
                    foreach (MethodInfo method in t.GetMethods(flags))
                    {
                        // An override of a [PostConstruct] method already listed runs through the base one.
                        if (method.GetCustomAttribute<PostConstruct>(false) != null && method.GetParameters().Length == 0
                            && postConstructSeen.Add(method.GetBaseDefinition()))
                        {
                            points.postConstructs.Add(method);
                        }
                    }
                }
                pointsByType[type] = points;
                return points;
            }
        }

        private class InjectionPoints
        {
            internal readonly List<InjectionPoint> members = new List<InjectionPoint>();
            internal readonly List<MethodInfo> postConstructs = new List<MethodInfo>();
        }

        private class InjectionPoint
        {
            internal Type type;
            internal object name;
            internal FieldInfo field;
            internal MethodInfo setter;
        }
    }
}
