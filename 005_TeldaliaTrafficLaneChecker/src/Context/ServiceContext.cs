/*
 * Routes a request by reflection to a method on a class in this assembly whose name ends in
 * "Service", and is exported to MEF as IServiceContext. The calling verb's name, captured through
 * CallerMemberName, becomes the target method name, so Get(request) invokes a method named Get
 * that takes that request type. Service constructors get their arguments from classes whose names
 * end in "Manager". Services and managers are cached in static fields that every ServiceContext
 * instance shares, guarded by one lock. The async verbs run the synchronous verb on the thread
 * pool.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Teldalia.TrafficLane.Checker.Context
{
    [Export(typeof(IServiceContext))]
    public class ServiceContext : ServiceInvoker, IServiceContext
    {
        private const string InterfacePrefix = "I";
        private const string ManagerSuffix = "Manager";
        private const string ServiceSuffix = "Service";


        /// <summary>
        /// Runs Get on a thread-pool thread; HandleRequest still sees "Get" as its method name,
        /// because Get is its direct caller.
        /// </summary>
        public async Task<TResponse> GetAsync<TResponse>(IReturn<TResponse> request)
        {
            return await Task.Run(() => Get(request));
        }

        public TResponse Get<TResponse>(IReturn<TResponse> request)
        {
            return HandleRequest(request, BindingFlags.InvokeMethod);
        }


        public async Task<TResponse> PutAsync<TResponse>(IReturn<TResponse> request)
        {
            return await Task.Run(() => Put(request));
        }

        public TResponse Put<TResponse>(IReturn<TResponse> request)
        {
            // This dispatches to a method named Put, so only service types that declare Put for
            // this request type can answer.
            return HandleRequest(request, BindingFlags.InvokeMethod);
        }


        public async Task<TResponse> PostAsync<TResponse>(IReturn<TResponse> request)
        {
            return await Task.Run(() => Post(request));
        }

        public TResponse Post<TResponse>(IReturn<TResponse> request)
        {
            return HandleRequest(request, BindingFlags.InvokeMethod);
        }


        public async Task<TResponse> DeleteAsync<TResponse>(IReturn<TResponse> request)
        {
            return await Task.Run(() => Delete(request));
        }

        public TResponse Delete<TResponse>(IReturn<TResponse> request)
        {
            return HandleRequest(request, BindingFlags.InvokeMethod);
        }


        /// <summary>
        /// On a cache miss, each type in ServiceTypes is tried in order and the first one with a
        /// matching method wins; its instance is created or reused, then cached under the request
        /// type.
        /// </summary>
        protected override TResponse HandleRequest<TResponse>(IReturn<TResponse> request, BindingFlags invokeAttribute = BindingFlags.InvokeMethod, object service = null, [CallerMemberName]string methodName = null)
        {
            var requestType = request.GetType();
            // Once a request type is cached, later calls go through InvokeMember on the cached
            // service using the caller's method name. A generic request is matched again below,
            // since InvokeMember can't close a generic method over the request's type arguments.
            if (!requestType.IsGenericType && RequestServiceCache.TryGetValue(requestType, out service))
            {
                return base.HandleRequest(request, invokeAttribute, service, methodName);
            }

            foreach (var serviceType in ServiceTypes)
            {
                MethodInfo method;
                if ((method = GetMethodInfo(methodName, requestType, serviceType)) == null)
                {
                    continue;
                }

                try
                {
                    // Example: a TemplateMatchingRequest sent through Get lands here as
                    // TemplateMatchingService.Get(request), and that service is cached under
                    // TemplateMatchingRequest.
                    return (TResponse)method.Invoke(GetService(requestType, serviceType), new[] { request });
                }
                catch (TargetInvocationException ex)    // 投げたい例外はInnerException
                {
                    throw ex.InnerException;            // 参考:http://magazine.rubyist.net/?0041-dotNetTips
                }
            }

            // Reached when no service type declares a method with the caller's name that accepts
            // this request type.
            throw new System.InvalidOperationException($"Requested {methodName} method is not supported.");
        }

        /// <summary>
        /// For a generic request, the single parameter is matched on its simple type name only,
        /// such as Foo`1, and the method is then closed over the request's generic arguments; a
        /// non-generic request needs an exact parameter-type match.
        /// </summary>
        private MethodInfo GetMethodInfo(string methodName, System.Type requestType, System.Type serviceType)
        {
            if (requestType.IsGenericType)
            {
                var methodInfos = serviceType.GetMethods().Where(x => x.Name == methodName);
                foreach (var mi in methodInfos)
                {
                    var parameters = mi.GetParameters();
                    if (parameters.Length > 1)
                    {
                        continue;
                    }

                    if (parameters.Single().ParameterType.Name != requestType.Name)
                    {
                        continue;
                    }

                    return mi.MakeGenericMethod(requestType.GetGenericArguments());
                }
                return null;
            }
            else
            {
                return serviceType.GetMethod(methodName, new[] { requestType });
            }
        }

        /// <summary>
        /// Reuses any cached service whose exact runtime type is serviceType, so one instance
        /// serves every request type mapped to it; a request type is registered only the first
        /// time.
        /// </summary>
        private object GetService(System.Type requestType, System.Type serviceType)
        {
            object service = null;
            lock (LockObject)
            {
                if ((service = RequestServiceCache.Values.FirstOrDefault(x => x.GetType().Equals(serviceType))) == null)
                {
                    service = CreateInstance(serviceType);
                }

                if (!RequestServiceCache.ContainsKey(requestType))
                {
                    RequestServiceCache.Add(requestType, service);
                }
            }
            return service;
        }

        /// <summary>
        /// Resolves each constructor parameter lazily. It drops the first character of the
        /// parameter's type name, so ICalculateExfoliationManager becomes
        /// CalculateExfoliationManager, then finds the single manager type with that exact name;
        /// SingleOrDefault throws if several types share the name.
        /// </summary>
        private IEnumerable<object> GetManagers(ParameterInfo[] parameters)
        {
            foreach (var parameter in parameters)
            {
                var managerName = parameter.ParameterType.Name.Substring(InterfacePrefix.Length);
                var managerType = ManagerTypes.SingleOrDefault(x => x.Name == managerName);
                if (managerType == null)
                {
                    throw new System.InvalidOperationException($"{parameter.ParameterType.Name} has no injectable manager.");
                }

                object manager;
                // The lookup and the add share the lock, so each manager is created once.
                lock (LockObject)
                {
                    if ((manager = ManagerCache.FirstOrDefault(x => x.GetType().Equals(managerType))) == null)
                    {
                        // CreateInstance calls GetManagers again for this manager's own
                        // constructor while the lock is held; C# lock is re-entrant on the same
                        // thread, so nested managers resolve without deadlock.
                        manager = CreateInstance(managerType);
                        ManagerCache.Add(manager);
                    }
                }
                yield return manager;
            }
        }

        private object CreateInstance(System.Type type)
        {
            // Uses the first public constructor that reflection returns; ToArray forces every
            // parameter lookup before the call, so one unresolvable parameter throws before
            // anything is constructed.
            var constructorInfo = type.GetConstructors().FirstOrDefault();
            if (constructorInfo == null)
            {
                throw new System.InvalidOperationException($"{type.Name} has no constructor.");
            }
            return constructorInfo.Invoke(GetManagers(constructorInfo.GetParameters()).ToArray());
        }


        private static readonly object LockObject = new object();
        /// <summary>
        /// Computed once per process from the assembly that contains ServiceContext; suffix
        /// matching picks up interfaces as well as classes.
        /// </summary>
        private static readonly IEnumerable<System.Type> AssemblyTypes = Assembly.GetExecutingAssembly().GetTypes();
        private static readonly IEnumerable<System.Type> ManagerTypes = AssemblyTypes.Where(x => x.Name.EndsWith(ManagerSuffix)).ToList();
        private static readonly IEnumerable<System.Type> ServiceTypes = AssemblyTypes.Where(x => x.Name.EndsWith(ServiceSuffix)).ToList();
        /// <summary>
        /// Maps each request type to the service instance that handled it; entries are added only
        /// inside the lock.
        /// </summary>
        private static readonly IDictionary<System.Type, object> RequestServiceCache = new ConcurrentDictionary<System.Type, object>();
        /// <summary>
        /// Holds one instance per manager type; it is read and written only inside the lock,
        /// because List is not thread-safe.
        /// </summary>
        private static readonly IList<object> ManagerCache = new List<object>(ManagerTypes.Count());


    }
}
