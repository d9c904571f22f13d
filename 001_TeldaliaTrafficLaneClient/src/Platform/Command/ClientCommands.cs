/*
 * Shared command instances: the settings command and the routed hide command that
 * ClientCommandBehavior handles.
 */
using System.Windows.Input;

namespace Teldalia.TrafficLane.Client.Platform.Command
{
    public static class ClientCommands
    {
        public static readonly SettingCommand SettingCommand = new SettingCommand();

        public static readonly RoutedCommand HideCommand = new RoutedCommand();
    }
}
