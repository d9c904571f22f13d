/*
 * Defines the request dispatch contract: each verb takes a request that states its response type
 * through IReturn and gives back that response, either directly or as a Task.
 */
using Teldalia.TrafficLane.Checker.Model;
using System.Threading.Tasks;

namespace Teldalia.TrafficLane.Checker.Context
{
    public interface IServiceContext
    {
        Task<TResponse> GetAsync<TResponse>(IReturn<TResponse> request);
        TResponse Get<TResponse>(IReturn<TResponse> request);
        Task<TResponse> PutAsync<TResponse>(IReturn<TResponse> request);
        TResponse Put<TResponse>(IReturn<TResponse> request);
        Task<TResponse> PostAsync<TResponse>(IReturn<TResponse> request);
        TResponse Post<TResponse>(IReturn<TResponse> request);
        Task<TResponse> DeleteAsync<TResponse>(IReturn<TResponse> request);
        TResponse Delete<TResponse>(IReturn<TResponse> request);
    }
}
