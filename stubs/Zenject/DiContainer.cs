// Stand-in for Zenject's DiContainer, its binding syntax, [Inject]/[InjectOptional] and the kernel interfaces
// (Zenject dependency-injection library, not served here): a reflection container with parent containers. Bindings:
// Bind/BindInstance/BindInterfacesTo/BindInterfacesAndSelfTo, To, FromInstance, AsSingle (one instance per bind
// statement, whatever its contracts; else transient), WithArguments, WhenInjectedInto. A single resolve prefers conditional bindings, then the nearest container; two equal
// candidates are an error. List<T>/IEnumerable<T>/T[] members get every match of this and the parent containers.
// Injection: the [Inject] constructor, else the single public one, else the one with fewest parameters; then
// [Inject] fields and properties, then [Inject] methods, base classes first, private ones included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
	public class InjectAttribute : Attribute
	{
		public object Id { get; set; }
		public bool Optional { get; set; }
	}

	public class InjectOptionalAttribute : InjectAttribute
	{
		public InjectOptionalAttribute() { Optional = true; }
	}

	public interface IInitializable { void Initialize(); }
	public interface ITickable { void Tick(); }

	public interface IInstantiator
	{
		T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs = null) where T : Component;
	}

	public class ZenjectException : Exception
	{
		public ZenjectException(string message, Exception inner = null) : base(message, inner) { }
	}

	/// <summary>One bind statement; every fluent call returns it.</summary>
	public sealed class BindStatement
	{
		internal readonly List<Type> Contracts;
		internal Type Concrete;
		/// <summary>
		/// No fluent call sets Id, so every binding here is unnamed, and an [Inject] member given
		/// an Id never finds a binding, unlike Zenject, where WithId names a binding.
		/// </summary>
		internal object Id, Instance;
		internal bool HasInstance, Cached;
		internal Func<Type, bool> Condition;
		internal readonly List<(Type type, object value)> Args = new List<(Type, object)>();
		readonly DiContainer m_Container;
		object m_Made;
		bool m_HasMade, m_Making;

		internal BindStatement(DiContainer container, IEnumerable<Type> contracts, Type concrete)
		{
			m_Container = container;
			Contracts = contracts.ToList();
			Concrete = concrete;
		}

		public BindStatement To<TConcrete>() => To(typeof(TConcrete));
		public BindStatement To(Type concrete) { Concrete = concrete; return this; }
		public BindStatement FromInstance(object instance) { Instance = instance; HasInstance = true; return this; }
		public BindStatement AsSingle() { Cached = true; return this; }
		public BindStatement WithArguments<TParam>(TParam param) { Args.Add((typeof(TParam), param)); return this; }
		public BindStatement WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));
		public BindStatement WhenInjectedInto(params Type[] targets) { Condition = into => into != null && targets.Any(t => t.IsAssignableFrom(into)); return this; }

		internal object Get()
		{
			if (HasInstance) return Instance;
			if (Cached && m_HasMade) return m_Made;
			if (m_Making) throw new ZenjectException("Circular dependency while creating " + Concrete);
			m_Making = true;
			try
			{
				return m_Container.Create(Concrete, Args, made => { if (Cached) { m_Made = made; m_HasMade = true; } });
			}
			finally { m_Making = false; }
		}
	}

	public class DiContainer : IInstantiator
	{
		readonly List<DiContainer> m_Parents;
		readonly List<BindStatement> m_Bindings = new List<BindStatement>();
		readonly List<object> m_InjectQueue = new List<object>();

		public DiContainer(IEnumerable<DiContainer> parentContainers = null)
		{
			m_Parents = parentContainers?.ToList() ?? new List<DiContainer>();
			Bind(typeof(DiContainer), typeof(IInstantiator)).FromInstance(this);
		}

		public IEnumerable<DiContainer> ParentContainers => m_Parents;

		// ---- binding ----
		public BindStatement Bind<TContract>() => Bind(typeof(TContract));
		public BindStatement Bind(params Type[] contracts) => Add(contracts, contracts.Length == 1 ? contracts[0] : null);
		public BindStatement BindInstance<TContract>(TContract instance) => Bind<TContract>().FromInstance(instance);
		public BindStatement BindInterfacesTo<T>() => Add(typeof(T).GetInterfaces(), typeof(T));
		public BindStatement BindInterfacesAndSelfTo<T>() => Add(typeof(T).GetInterfaces().Append(typeof(T)), typeof(T));

		BindStatement Add(IEnumerable<Type> contracts, Type concrete)
		{
			var b = new BindStatement(this, contracts, concrete);
			m_Bindings.Add(b);
			return b;
		}

		public void QueueForInject(object instance) => m_InjectQueue.Add(instance);

		/// <summary>Injects the queued objects (a context does this after installing).</summary>
		public void ResolveRoots()
		{
			// Injects strictly in queue order, so an object that an earlier one receives may not
			// be injected yet at that point, whereas Zenject injects a queued instance first when
			// another one needs it.
			while (m_InjectQueue.Count > 0)
			{
				var o = m_InjectQueue[0];
				m_InjectQueue.RemoveAt(0);
				Inject(o);
			}
		}


		// ---- resolving ----
		public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));
		public object Resolve(Type contract) => ResolveId(contract, null);
		public object ResolveId(Type contract, object id) =>
			TryResolve(contract, id, null, out var value) ? value : throw new ZenjectException("Unable to resolve '" + contract + "'" + (id != null ? " with id '" + id + "'" : ""));
		public TContract TryResolve<TContract>() where TContract : class => (TContract)TryResolve(typeof(TContract));
		public object TryResolve(Type contract) => TryResolve(contract, null, null, out var value) ? value : null;

		/// <summary>Every match in this container only, in binding order (what a context initializes, ticks, disposes).</summary>
		internal List<T> ResolveAllLocal<T>() => ResolveAll(typeof(T), null, null, true).Cast<T>().ToList();

		List<(BindStatement b, int depth)> Matches(Type contract, object id, Type into, bool localOnly)
		{
			var found = new List<(BindStatement, int)>();
			var seen = new HashSet<DiContainer>();
			var level = new List<DiContainer> { this };
			for (int depth = 0; level.Count > 0 && (depth == 0 || !localOnly); depth++)
			{
				foreach (var c in level)
					if (seen.Add(c))
						found.AddRange(c.m_Bindings.Where(b => b.Contracts.Contains(contract) && Equals(b.Id, id) && (b.Condition == null || b.Condition(into))).Select(b => (b, depth)));
				level = level.SelectMany(c => c.m_Parents).ToList();
			}
			return found;
		}

		internal bool TryResolve(Type contract, object id, Type into, out object value)
		{
			var ranked = Matches(contract, id, into, false).OrderBy(m => m.b.Condition == null).ThenBy(m => m.depth).ToList();
			if (ranked.Count == 0)
			{
				var element = contract.IsArray ? contract.GetElementType()
					: contract.IsGenericType && contract.GetGenericTypeDefinition() is var g && (g == typeof(List<>) || g == typeof(IList<>) || g == typeof(IEnumerable<>) || g == typeof(IReadOnlyList<>) || g == typeof(ICollection<>)) ? contract.GetGenericArguments()[0] : null;
				value = element == null ? null : ToList(element, ResolveAll(element, id, into, false));
				if (contract.IsArray && value != null) { var array = Array.CreateInstance(element, ((IList)value).Count); ((IList)value).CopyTo(array, 0); value = array; }
				return element != null;
			}
			if (ranked.Count > 1 && (ranked[1].b.Condition == null) == (ranked[0].b.Condition == null) && ranked[1].depth == ranked[0].depth)
				throw new ZenjectException("Found multiple matches when only one was expected for type '" + contract + "'" + (into != null ? " while injecting into '" + into + "'" : ""));
			value = ranked[0].b.Get();
			return true;
		}

		List<object> ResolveAll(Type contract, object id, Type into, bool localOnly) => Matches(contract, id, into, localOnly).Select(m => m.b.Get()).ToList();

		static IList ToList(Type element, IEnumerable<object> items)
		{
			var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
			foreach (var o in items) list.Add(o);
			return list;
		}

		// ---- creating and injecting ----

		public T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs = null) where T : Component
		{
			var component = gameObject.AddComponent<T>();
			Inject(component, extraArgs);
			return component;
		}

		public T InstantiateComponentOnNewGameObject<T>(string gameObjectName = null, IEnumerable<object> extraArgs = null) where T : Component =>
			InstantiateComponent<T>(new GameObject(gameObjectName ?? typeof(T).Name), extraArgs);

		public void Inject(object injectable, IEnumerable<object> extraArgs = null) => InjectMembers(injectable, Untyped(extraArgs));

		static List<(Type, object)> Untyped(IEnumerable<object> args) => args?.Select(a => (a.GetType(), a)).ToList() ?? new List<(Type, object)>();

		internal object Create(Type concrete, List<(Type type, object value)> bindArgs, Action<object> made)
		{
			if (concrete == null || concrete.IsAbstract || typeof(Component).IsAssignableFrom(concrete))
				throw new ZenjectException("Cannot create an instance of '" + concrete + "' with new");
			var args = bindArgs.ToList();
			object instance;
			if (typeof(ScriptableObject).IsAssignableFrom(concrete)) instance = ScriptableObject.CreateInstance(concrete);
			else
			{
				var ctors = concrete.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
					?? (ctors.Count(c => c.IsPublic) == 1 ? ctors.First(c => c.IsPublic) : ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault());
				instance = ctor == null ? Activator.CreateInstance(concrete)
					: ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, ctor.GetParameters().Select(p => Value(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(), p.HasDefaultValue, p.DefaultValue, concrete, args, p.Name, out _)).ToArray(), null);
			}
			made?.Invoke(instance);
			InjectMembers(instance, args);
			return instance;
		}

		/// <summary>
		/// Arguments that no constructor parameter or [Inject] member takes are dropped without an
		/// error, whereas Zenject throws for unnecessary parameters.
		/// </summary>
		void InjectMembers(object target, List<(Type type, object value)> args)
		{
			var into = target.GetType();
			var chain = new List<Type>();
			for (var t = into; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var t in chain)
			{
				foreach (var f in t.GetFields(flags))
					if (f.GetCustomAttribute<InjectAttribute>() is InjectAttribute a)
					{
						var v = Value(f.FieldType, a, false, null, into, args, f.Name, out bool found);
						if (found) f.SetValue(target, v);
					}
				foreach (var p in t.GetProperties(flags))
					if (p.GetCustomAttribute<InjectAttribute>() is InjectAttribute a)
					{
						var v = Value(p.PropertyType, a, false, null, into, args, p.Name, out bool found);
						if (found) p.SetValue(target, v);
					}
			}
			foreach (var t in chain)
				foreach (var m in t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute))))
					m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Select(p => Value(p.ParameterType, p.GetCustomAttribute<InjectAttribute>(), p.HasDefaultValue, p.DefaultValue, into, args, p.Name, out _)).ToArray(), null);
		}

		object Value(Type type, InjectAttribute attribute, bool hasDefault, object defaultValue, Type into, List<(Type type, object value)> args, string member, out bool found)
		{
			found = true;
			int i = args.FindIndex(a => type.IsAssignableFrom(a.type));
			if (i >= 0)
			{
				var v = args[i].value;
				args.RemoveAt(i);
				return v;
			}
			if (TryResolve(type, attribute?.Id, into, out var value)) return value;
			found = false;
			if (attribute?.Optional == true || hasDefault) return hasDefault ? defaultValue : type.IsValueType ? Activator.CreateInstance(type) : null;
			throw new ZenjectException("Unable to resolve '" + type + "' for '" + member + "' while injecting into '" + into + "'");
		}
	}
}
