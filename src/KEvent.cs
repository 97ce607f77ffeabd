/// <summary>
/// Holds string event keys; AddLuaComponent's value is its own name.
/// </summary>
public class KEvent {
    /// <summary>
    /// 添加脚本；
    /// </summary>
    public const string AddLuaComponent = "AddLuaComponent";
}
