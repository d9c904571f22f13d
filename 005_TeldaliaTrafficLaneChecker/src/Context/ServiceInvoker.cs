/*
 * Invokes, by reflection, a public method named after the caller on the given object, or on the
 * invoker itself when none is given. It rethrows the invoked method's own exception instead of the
 * reflection wrapper.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Teldalia.TrafficLane.Checker.Context
{
    public abstract class ServiceInvoker
    {
        protected virtual TResponse HandleRequest<TResponse>(IReturn<TResponse> request, BindingFlags invokeAttribute = BindingFlags.InvokeMethod, object service = null, [CallerMemberName]string methodName = null)
        {
            if (service == null)
            {
                service = this;
            }

            try
            {
                return (TResponse)service.GetType().InvokeMember(methodName, invokeAttribute, null, service, new[] { request });
            }
            catch (TargetInvocationException ex)    // 投げたい例外はInnerException
            {
                throw ex.InnerException;            // 参考:http://magazine.rubyist.net/?0041-dotNetTips
            }
        }
    }
}
