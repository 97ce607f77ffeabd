namespace XXEngine.AI
{
    /// <summary>
    /// 节点行为接口
    /// </summary>
    public interface IBehavior
    {
        /// <summary>
        /// 初始化
        /// </summary>
        void OnInitialize();

        /// <summary>
        /// 节点更新
        /// </summary>
        /// <returns></returns>
        Status Update();

        /// <summary>
        /// 节点终止
        /// </summary>
        /// <param name="status"></param>
        void OnTerminate(Status status);

        /// <summary>
        /// 释放
        /// </summary>
        void Release();
    }
}
