/*
 * Adds a settable IsBusy flag to the WPF ICommand contract for commands bound from views.
 */
using System.Windows.Input;

namespace Teldalia.TrafficLane.Client.Platform.Command
{
    /// <summary>
    /// ビジー状態を持つコマンドです。ビジーの間は実行できません。
    /// </summary>
    public interface IActionCommand : ICommand
    {
        bool IsBusy { get; set; }
    }
}
