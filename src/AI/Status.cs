namespace XXEngine.AI
{
    /// <summary>
    /// 节点状态
    /// </summary>
    public enum Status
    {
        //节点无效
        INVALID,
        //节点执行成功
        SUSCCESS,
        //节点执行正在运行
        RUNNING,
        //节点执行失败
        FAILURE,
        //节点被中止
        ABORTED
    }
}
