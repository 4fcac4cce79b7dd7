using System;
using System.Collections.Generic;
using System.Reflection;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services
{
	/// <summary>
	/// Registry of the running services by their interface type. LoadServices registers a batch of services,
	/// sets up their contexts, fills their [ServiceDependency] fields and runs Awake then Start on them,
	/// each after the services it depends on.
	/// </summary>
	public class ServiceLocator
	{
		#region Singleton
		static ServiceLocator instance;
		public static ServiceLocator Instance => instance ?? (instance = new ServiceLocator());
		#endregion

		#region Private fields
		readonly Dictionary<Type, IService> services = new Dictionary<Type, IService>();
		readonly List<Type> loadOrder = new List<Type>();
		readonly LogWriter logger = GGLogger.GetLogWriter(typeof(ServiceLocator));
		#endregion

		#region Public methods
		public void LoadServices(Dictionary<Type, IService> i_services)
		{
			if(i_services == null) {
				return;
			}

			foreach(KeyValuePair<Type, IService> pair in i_services) {
				if(pair.Value == null) {
					logger.Warning("No service given for " + pair.Key.Name + ", skipped.");
					continue;
				}
				services[pair.Key] = pair.Value;
			}

			List<Type> ordered = orderByDependencies(i_services);
			foreach(Type type in ordered) {
				setUpContext(type, services[type]);
				injectDependencies(services[type]);
			}
			foreach(Type type in ordered) {
				logger.Debug("Awake " + type.Name);
				run(type, services[type].Awake);
			}
			foreach(Type type in ordered) {
				logger.Debug("Start " + type.Name);
				run(type, services[type].Start);
				loadOrder.Add(type);
			}
		}

		public T GetService<T>() where T : class
		{
			IService service;
			if(services.TryGetValue(typeof(T), out service)) {
				return service as T;
			}
			foreach(IService candidate in services.Values) {
				if(candidate is T found) {
					return found;
				}
			}
			return null;
		}

		public bool HasService<T>() where T : class => GetService<T>() != null;

		/// <summary>
		/// The app quits: Destroy on each running service, the last started first (the database keeps what was set).
		/// </summary>
		public void DestroyServices()
		{
			for(int i = loadOrder.Count - 1; i >= 0; i--) {
				run(loadOrder[i], services[loadOrder[i]].Destroy);
			}
			loadOrder.Clear();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// A service that throws while booting is logged and the others still boot.
		/// </summary>
		void run(Type i_type, Action i_step) {
			try {
				i_step();
			}
			catch(Exception e) {
				logger.Critical(i_type.Name + " failed to boot: " + e);
			}
		}

		List<Type> orderByDependencies(Dictionary<Type, IService> i_batch)
		{
			List<Type> result = new List<Type>();
			HashSet<Type> visiting = new HashSet<Type>();
			foreach(Type type in i_batch.Keys) {
				visit(type, i_batch, result, visiting);
			}
			return result;
		}

		void visit(Type i_type, Dictionary<Type, IService> i_batch, List<Type> io_result, HashSet<Type> io_visiting)
		{
			if(io_result.Contains(i_type) || !i_batch.ContainsKey(i_type) || i_batch[i_type] == null) {
				return;
			}
			if(!io_visiting.Add(i_type)) {
				logger.Warning("Circular service dependency on " + i_type.Name);
				return;
			}
			foreach(FieldInfo field in dependencyFields(i_batch[i_type].GetType())) {
				Type dependency = field.GetCustomAttribute<ServiceDependencyAttribute>().ServiceType;
				visit(dependency, i_batch, io_result, io_visiting);
			}
			io_visiting.Remove(i_type);
			io_result.Add(i_type);
		}

		static IEnumerable<FieldInfo> dependencyFields(Type i_serviceType)
		{
			for(Type type = i_serviceType; type != null && type != typeof(object); type = type.BaseType) {
				foreach(FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if(field.GetCustomAttribute<ServiceDependencyAttribute>() != null) {
						yield return field;
					}
				}
			}
		}

		void injectDependencies(IService i_service)
		{
			foreach(FieldInfo field in dependencyFields(i_service.GetType())) {
				Type dependency = field.GetCustomAttribute<ServiceDependencyAttribute>().ServiceType;
				IService found;
				if(services.TryGetValue(dependency, out found)) {
					field.SetValue(i_service, found);
				}
				else {
					logger.Critical(i_service.GetType().Name + " depends on " + dependency.Name + ", which is not loaded.");
				}
			}
		}

		void setUpContext(Type i_type, IService i_service)
		{
			AbstractService abstractService = i_service as AbstractService;
			if(abstractService == null || abstractService.SubContextDef == null) {
				return;
			}
			abstractService.SubContextDef.Init();
			string reason;
			if(!abstractService.SubContextDef.Validate(out reason)) {
				logger.Critical("Context of " + i_type.Name + " is not valid: " + reason);
			}
		}
		#endregion
	}
}
