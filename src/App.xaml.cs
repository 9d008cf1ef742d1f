using System.Windows;

namespace DoodleBoard
{
    /// <summary>
    /// アプリケーションクラス
    /// </summary>
    public partial class App : Application
    {
    }
}
