using System;
using System.Windows.Input;

namespace DoodleBoard.Commands
{
    /// <summary>
    /// デリゲートコマンドクラス
    /// Runs the given action when executed; it can always execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        //--------------------------
        // フィールド定義
        //--------------------------
        private readonly Action _execute;

        //--------------------------
        // コンストラクタ定義
        //--------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="execute">実行処理</param>
        public DelegateCommand(Action execute)
        {
            this._execute = execute;
        }

        //--------------------------
        // メソッド定義
        //--------------------------
        /// <summary>
        /// The command never changes whether it can execute, so nothing is raised.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// 実行可能か
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Execute(object parameter)
        {
            this._execute();
        }
    }
}
