/*
 * Declares two routed commands owned by PenCommands. Each is one static instance, which WPF
 * command bindings and input bindings match by reference.
 */
using System.Windows.Input;
using System.Windows;

namespace DoodleBoard
{
    /// <summary>
    /// 図を書くコマンド探索クラス
    /// </summary>
    class PenCommands
    {
        /// <summary>
        /// 図を書くコマンド探索コンストラクタ
        /// </summary>
        public PenCommands()
        {

        }

        /// <summary>
        /// Raising the command routes it through the element tree to a matching CommandBinding.
        /// </summary>
        public static readonly RoutedCommand PenChangeCommand = new RoutedCommand("PenChangeCommand", typeof(PenCommands));

        public static readonly RoutedCommand PenChangeSelectCommand = new RoutedCommand("PenChangeSelectCommand", typeof(PenCommands));
    }
}
