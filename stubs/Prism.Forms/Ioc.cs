// Stand-in for Prism.Ioc / Prism.DryIoc: a small constructor-injection container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry r) where TTo : TFrom => r.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry r, T instance) => r.RegisterInstance(typeof(T), instance);

        public static void RegisterForNavigation<TView>(this IContainerRegistry r, string name = null) where TView : Page
        {
            r.Register(typeof(TView), typeof(TView));
            PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry r, string name = null) where TView : Page
        {
            RegisterForNavigation<TView>(r, name);
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }
    }

    public class Container : IContainerProvider, IContainerRegistry
    {
        class Registration { public Type To; public bool Singleton; public object Instance; }

        readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        readonly object _lock = new object();

        /// <summary>
        /// Register stores the pair without checking that to is assignable to from, whereas DryIoc,
        /// used by Prism.DryIoc, rejects a registration whose implementation type does not fit its
        /// service type.
        /// </summary>
        public IContainerRegistry Register(Type from, Type to) => Add(from, new Registration { To = to });
        public IContainerRegistry RegisterSingleton(Type from, Type to) => Add(from, new Registration { To = to, Singleton = true });
        public IContainerRegistry RegisterInstance(Type type, object instance) => Add(type, new Registration { To = instance?.GetType(), Instance = instance, Singleton = true });
        public bool IsRegistered(Type type) { lock (_lock) return _registrations.ContainsKey(type); }

        IContainerRegistry Add(Type from, Registration r)
        {
            lock (_lock) _registrations[from] = r;
            return this;
        }

        public object Resolve(Type type) => Resolve(type, new Stack<Type>());

        object Resolve(Type type, Stack<Type> chain)
        {
            if (type == typeof(IContainerProvider) || type == typeof(IContainerRegistry)) return this;
            if (type == typeof(INavigationService)) return PageNavigationService.CreateFor(this, chain.Count <= 1);
            Registration r;
            lock (_lock) _registrations.TryGetValue(type, out r);
            if (r == null)
            {
                if (type.IsAbstract || type.IsInterface || type.IsPrimitive || type == typeof(string))
                    throw new InvalidOperationException($"No registration for type {type.FullName}");
                return Create(type, chain);
            }
            if (!r.Singleton) return Create(r.To, chain);
            lock (r)
            {
                if (r.Instance == null && r.To != null) r.Instance = Create(r.To, chain);
                return r.Instance;
            }
        }

        object Create(Type type, Stack<Type> chain)
        {
            if (chain.Contains(type)) throw new InvalidOperationException($"Recursive dependency while resolving {type.FullName}");
            chain.Push(type);
            try
            {
                if (typeof(NavigationPage).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    return Activator.CreateInstance(type);
                var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || IsResolvable(p.ParameterType)))
                    ?? throw new InvalidOperationException($"{type.FullName} has no constructor the container can fill");
                var args = ctor.GetParameters().Select(p => p.HasDefaultValue && !IsResolvable(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType, chain)).ToArray();
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally { chain.Pop(); }
        }

        bool IsResolvable(Type t) => IsRegistered(t) || t == typeof(INavigationService) || !(t.IsAbstract || t.IsInterface || t.IsPrimitive || t == typeof(string));
    }
}

namespace Prism.DryIoc
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(Prism.Ioc.IPlatformInitializer initializer = null) : base(initializer) { }
    }
}
