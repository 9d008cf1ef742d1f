namespace DoodleBoard.ViewModels
{
    /// <summary>
    /// ビューモデル基底クラス
    /// The base class of the view models.
    /// </summary>
    public abstract class ViewModelBase
    {
    }
}
