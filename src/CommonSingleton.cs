namespace XXEngine
{
    /// <summary>
    /// 公共单例: runs the coroutines of the static tools
    /// </summary>
    public class CommonSingleton : UnitySingleton<CommonSingleton>
    {
    }
}
