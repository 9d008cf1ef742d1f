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
