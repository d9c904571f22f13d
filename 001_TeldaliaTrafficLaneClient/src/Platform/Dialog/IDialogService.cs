/*
 * Resolves a request to a screen and returns the typed response that the request declares through
 * IReturn.
 */
using Teldalia.TrafficLane.Checker.Model;

namespace Teldalia.TrafficLane.Client.Platform.Dialog
{
    /// <summary>
    /// 画面遷移を行うサービスです。リクエストの型ごとの処理は実装クラスに定義します。
    /// </summary>
    public interface IDialogService
    {
        TResponse NavigateTo<TResponse>(IReturn<TResponse> request);
    }
}
