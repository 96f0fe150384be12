namespace pelsalin
{
    /// <summary>
    /// UnloadPage
    /// </summary>
    public interface IUnload : IBaseController
    {
    }
}
