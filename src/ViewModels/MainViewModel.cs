/*
 * Exposes two commands for binding: ExitCommand, which shuts down the WPF application, and
 * Command_Test, whose action does nothing. Each command is created on first access and reused
 * after that.
 */
using System.Windows;
using System.Windows.Input;

namespace DoodleBoard.ViewModels
{
    using DoodleBoard.Commands;

    /// <summary>
    /// メインビューモデルクラス
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        //--------------------------
        // コンストラクタ定義
        //--------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainViewModel()
        {
        }

        //--------------------------
        // フィールド定義
        //--------------------------
        private DelegateCommand exitCommand;

        //--------------------------
        // メソッド定義
        //--------------------------
        /// <summary>
        /// ExitCommand取得
        /// </summary>
        public ICommand ExitCommand
        {
            get
            { 
                // Created on the first get and cached, so every binding receives the same command
                // instance.
                if (this.exitCommand == null)
                {
                    this.exitCommand = new DelegateCommand(this.Exit);
                }

                return this.exitCommand; 
            }
        }

        /// <summary>
        /// Exit 処理。
        /// </summary>
        private void Exit()
        {
            // Application.Shutdown closes the application's windows and raises its Exit event.
            System.Windows.Application.Current.Shutdown();
        }


        //--------------------------
        // コマンド生成結合定義
        //--------------------------
        private DelegateCommand Command_test;

        //--------------------------
        // コマンドプロパティ定義
        //--------------------------
        /// <summary>
        /// Command 取得
        /// </summary>
        public ICommand Command_Test
        {
            get
            {
                if (this.Command_test == null)
                {
                    // The same lazy pattern as ExitCommand. Its action, Command_Exc_Test, has an
                    // empty body, so executing this command has no effect.
                    this.Command_test = new DelegateCommand(this.Command_Exc_Test);
                }

                return this.Command_test;
            }
        }

        //--------------------------
        // コマンド実体処理定義
        //--------------------------
        private void Command_Exc_Test()
        {
        }

    }
}
