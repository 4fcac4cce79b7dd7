/*
 * Fluent builder for named contexts held by the shared Context instance. BeginContext creates a
 * context by name and returns a ContextDataBuilder whose PutData and RemoveData forward to that
 * named context and return the builder for chaining. EndContext returns the parent ContextBuilder
 * so another context can be begun.
 */
using BrataRen.Framework.Core.App;

namespace BrataRen.Framework.Context
{
	public class ContextBuilder
	{
		public static ContextBuilder Create()
		{
			return new ContextBuilder();
		}

		public ContextDataBuilder BeginContext(string contextName)
		{
			Context context = Context.GetInstance();
			context.CreateContext(contextName);
			return new ContextDataBuilder(this, contextName, context);
		}
	}

	public class ContextDataBuilder
	{
		private ContextBuilder contextBuilder;
		private Context context;
		private string contextName;

		public ContextDataBuilder(ContextBuilder contextBuilder, string contextName, Context context)
		{
			this.contextBuilder = contextBuilder;
			this.contextName = contextName;
			this.context = context;
		}

		public ContextDataBuilder PutData(string dataKey, object data, bool updateIfExists = false)
		{
			// updateIfExists is passed through unchanged, so Context.PutData decides what happens
			// when the key already exists.
			context.PutData(contextName, dataKey, data, updateIfExists);
			return this;
		}
		
		public ContextDataBuilder RemoveData(string dataKey)
		{
			context.RemoveData(contextName, dataKey);
			return this;
		}

		public ContextBuilder EndContext()
		{
			return contextBuilder;
		}
	}
}
