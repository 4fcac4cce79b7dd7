using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services
{
	/// <summary>
	/// Base of the framework's services: holds the service's context definition, which the ServiceLocator
	/// initialises and validates before the service's Awake, and the service's log writer.
	/// </summary>
	public abstract class AbstractService
	{
		#region Protected fields
		protected LogWriter bjc;
		protected readonly ServiceLog ds;
		#endregion

		#region Public properties
		public ISubContextDef SubContextDef { get; private set; }
		#endregion

		#region Constructor
		protected AbstractService() : this(null)
		{
		}

		protected AbstractService(ISubContextDef i_subContextDef)
		{
			SubContextDef = i_subContextDef;
			bjc = GGLogger.GetLogWriter(GetType());
			ds = new ServiceLog(this);
		}
		#endregion

		#region Protected properties
		protected LogWriter logger => bjc;
		protected LogWriter debug => bjc;
		protected LogWriter Log => bjc;
		#endregion

		#region IService
		/// <summary>Lifecycle hooks that services override; ServiceLocator calls them through IService.</summary>
		public virtual void Awake()
		{
		}

		public virtual void Start()
		{
		}

		public virtual void Destroy()
		{
		}
		#endregion

		/// <summary>
		/// Gives access to the service's current log writer as ds.log.
		/// </summary>
		protected class ServiceLog
		{
			readonly AbstractService service;

			public ServiceLog(AbstractService i_service)
			{
				service = i_service;
			}

			public LogWriter log => service.bjc;
		}
	}
}
