/*
 * Declares one routed command, ViewCloseCommand, owned by ViewCommands, as a single static
 * instance that bindings refer to by reference.
 */
using System.Windows.Input;
using System.Windows;

namespace DoodleBoard
{
    /// <summary>
    /// View表示コマンド探索クラス
    /// </summary>
    class ViewCommands
    {
        /// <summary>
        /// View表示コマンド探索コンストラクタ
        /// </summary>
        public ViewCommands()
        {

        }

        public static readonly RoutedCommand ViewCloseCommand = new RoutedCommand("ViewCloseCommand", typeof(ViewCommands));
    }
}
