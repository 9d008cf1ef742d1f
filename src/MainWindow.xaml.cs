using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DoodleBoard.Models;
using DoodleBoard.ViewModels;

namespace DoodleBoard
{
    /// <summary>
    /// メインウィンドウクラス
    /// </summary>
    public partial class MainWindow : Window
    {
        //--------------------------
        // フィールド定義
        //--------------------------
        private EditModel _editModel;

        private CommandStack _commandStack;

        //--------------------------
        // コンストラクタ定義
        //--------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            this._editModel = new EditModel(this.canvas);
            this._commandStack = new CommandStack();
            this.DataContext = new MainViewModel();

            // 表示文字列を Languages.xml から取得
            CLanguageMgr languageMgr = new CLanguageMgr();
            this.Title = languageMgr.GetString("Title");
            foreach (object item in this.toolBar.Items)
            {
                Button button = item as Button;
                if (button != null)
                {
                    button.Content = languageMgr.GetString((string)button.Tag);
                }
            }

            // 引数に保存済みの "*_Strokes.tdl" があれば再編集する
            string[] aryArgs = Environment.GetCommandLineArgs();
            if (aryArgs.Length == 2)
            {
                this._editModel.LoadStrokesFromFile(aryArgs[1]);
            }
            this.deleteButton.IsEnabled = this._editModel.CanDeleteSourceFile();
        }

        //--------------------------
        // ボタン処理定義
        //--------------------------
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.Save();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.CopyToClipboard();
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.Print();
        }

        private void Discard_Click(object sender, RoutedEventArgs e)
        {
            this._editModel.Discard();
        }

        /// <summary>
        /// 確認後にノートを削除してウィンドウを閉じる
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            CLanguageMgr languageMgr = new CLanguageMgr();
            if (MessageBox.Show(languageMgr.GetString("DeleteConfirm"), languageMgr.GetString("Title"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this._editModel.DeleteSourceFile();
                this.Close();
            }
        }

        //--------------------------
        // コマンド処理定義
        //--------------------------
        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        private void ViewCloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
